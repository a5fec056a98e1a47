// Working replacement for EasyStorage, the XNA storage-device library. The device is a folder on
// disk: the one named by the environment variable EASYSTORAGE_ROOT, else "DorvaBex" in the user's
// local application data. Each container is a folder below it, holding the container's files.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// Files live at root/container/file once a device is ready; until then FileExists, Save and
    /// Load throw InvalidOperationException. Update also notices when the chosen folder disappears,
    /// forgets it and raises DeviceDisconnected. A handler of DeviceSelectorCanceled or
    /// DeviceDisconnected that sets Response to Force queues another prompt for the next update.
    /// Save creates the container folder if needed and replaces any existing file.
    /// </summary>
    public enum Language { English }

    public static class EasyStorageSettings
    {
        public static Language[] SupportedLanguages { get; private set; } = { Language.English };

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }

    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse { Nothing, Force }

    public class SaveDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Force asks for a device again.
        /// </summary>
        public SaveDeviceEventResponse Response { get; set; }
    }

    public interface ISaveDevice
    {
        bool IsReady { get; }
        bool FileExists(string containerName, string fileName);
        void Save(string containerName, string fileName, FileAction saveAction);
        void Load(string containerName, string fileName, FileAction loadAction);
    }

    /// <summary>
    /// A device is chosen on the component's next update after PromptForDevice, which raises
    /// DeviceSelected, or DeviceSelectorCanceled when the folder cannot be made.
    /// </summary>
    public abstract class SaveDevice : GameComponent, ISaveDevice
    {
        string root;
        bool promptPending;

        public event EventHandler DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        protected SaveDevice(Game game) : base(game) { }

        public bool IsReady
        {
            get { return root != null && Directory.Exists(root); }
        }

        public void PromptForDevice()
        {
            promptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (promptPending)
            {
                promptPending = false;
                try
                {
                    string folder = Environment.GetEnvironmentVariable("EASYSTORAGE_ROOT");
                    if (string.IsNullOrEmpty(folder))
                        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorvaBex");
                    root = Directory.CreateDirectory(folder).FullName;
                }
                catch (Exception)
                {
                    Raise(DeviceSelectorCanceled);
                    return;
                }
                if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }
            else if (root != null && !IsReady)
            {
                root = null;
                Raise(DeviceDisconnected);
            }
        }

        void Raise(EventHandler<SaveDeviceEventArgs> handler)
        {
            SaveDeviceEventArgs args = new SaveDeviceEventArgs();
            if (handler != null)
                handler(this, args);
            if (args.Response == SaveDeviceEventResponse.Force)
                promptPending = true;
        }

        string PathOf(string containerName, string fileName)
        {
            if (!IsReady)
                throw new InvalidOperationException("No storage device is selected.");
            return Path.Combine(root, containerName, fileName);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = PathOf(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                saveAction(stream);
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(PathOf(containerName, fileName)))
                loadAction(stream);
        }
    }

    /// <summary>
    /// The one device shared by every player.
    /// </summary>
    public class SharedSaveDevice : SaveDevice
    {
        public SharedSaveDevice() : base(null) { }
    }
}
