using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using DorvaBex;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DorvaBex.Tests
{
    /// <summary>
    /// Runs the game frame by frame as Program does, on the display that .ci/run provides, with a
    /// keyboard the test presses and a save folder of its own. OpenAL reads ALSOFT_DRIVERS=null from
    /// the environment the tests start in.
    /// </summary>
    sealed class GameHarness : IDisposable
    {
        public readonly Core Game;
        public readonly string SaveFolder;
        readonly List<Keys> keys = new List<Keys>();

        public GameHarness(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "dorvabex-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("EASYSTORAGE_ROOT", SaveFolder);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            // Core fills these shared lists; a game before this one in the process filled them too.
            Global.sfxRadio.Clear();
            Global.UIPositions.Clear();
            Global.strings.Clear();
            Game = new Core();
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { keys });
            Frame();
            object platform = typeof(Microsoft.Xna.Framework.Game)
                .GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            platform.GetType().GetProperty("IsActive").SetValue(platform, true);
        }

        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        public GameScreen Top
        {
            get { return Screens.GetScreens().Last(); }
        }

        public void Frame()
        {
            Game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the time given.
        /// </summary>
        public void RunUntil(Func<bool> condition, double seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("The game did not reach the expected state; top screen: " + Top);
                Frame();
            }
        }

        public void RunFor(double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
                Frame();
        }

        /// <summary>
        /// Holds the keys down for one frame, then lets them go for one.
        /// </summary>
        public void Press(params Keys[] pressed)
        {
            Hold(pressed);
            Frame();
            Release(pressed);
            Frame();
        }

        public void Hold(params Keys[] pressed)
        {
            keys.AddRange(pressed);
        }

        public void Release(params Keys[] pressed)
        {
            foreach (Keys key in pressed)
                keys.Remove(key);
        }

        /// <summary>
        /// Waits for the top screen to be of type T and fully on.
        /// </summary>
        public T WaitFor<T>() where T : GameScreen
        {
            RunUntil(() => Top is T && Top.ScreenState == ScreenState.Active);
            return (T)Top;
        }

        /// <summary>
        /// From the press-start screen to the main menu, as a player does it.
        /// </summary>
        public MainMenuScreen MainMenu()
        {
            WaitFor<PressStartScreen>();
            Press(Keys.Enter);
            return WaitFor<MainMenuScreen>();
        }

        /// <summary>
        /// Moves the menu selection down from the first entry and selects.
        /// </summary>
        public void Choose(int entry)
        {
            for (int i = 0; i < entry; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        public GameplayScreen NewGame()
        {
            MainMenu();
            Choose(0);
            WaitFor<PopupBoxScreen>();
            Press(Keys.Enter);
            return WaitFor<GameplayScreen>();
        }

        /// <summary>
        /// Moves every enemy but the one given to the far side of the map from a position, so that
        /// no other enemy meets the ship while a test runs.
        /// </summary>
        public static void ParkEnemies(MobManager mobs, Vector2 near, Entity except = null)
        {
            Vector2 far = new Vector2((near.X + 8192) % 16384, (near.Y + 8192) % 16384);
            foreach (DorvaBex.AI.Mob mob in mobs.Mobs)
                if (mob.MyShip.ConcatName != null && mob.MyShip != except)
                    mob.MyShip.Pos = far;
        }

        /// <summary>
        /// Reads a private field of one of the game's objects.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        public bool ExitRequested
        {
            get
            {
                object platform = typeof(Microsoft.Xna.Framework.Game)
                    .GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
                return (int)platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform) > 0;
            }
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
