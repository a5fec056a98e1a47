/*
 * Title screen that waits for a gamepad A press before the main menu. Update polls pads one to
 * four and records the first one holding A as ControllingPlayer. Selecting the single menu entry
 * runs PromptMe, which registers an EasyStorage shared save device and asks for a storage device.
 * Once a device is selected, the handler stores it in Global.SaveDevice and pushes a
 * MainMenuScreen with the kept theme for that player. Draw adds the startupText image over the
 * base menu drawing.
 */
using System;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace GameStateManagement
{
	class PressStartScreen : MenuScreen
	{
        EasyStorage.ISaveDevice saveDevice;
        Song theme;
		public PressStartScreen(Song t) : base("")
		{
            theme = t;
			isMainMenu = true;
            MenuEntry pressStartMenuEntry = new MenuEntry("Press A to continue...");
            pressStartMenuEntry.Selected += StartMenuEntrySelected;
            MenuEntries.Add(pressStartMenuEntry);
		}
        /// <summary>
        /// Guards PromptMe so repeated selections do not register further save devices, handlers or
        /// components.
        /// </summary>
        bool pressed=false;
        void StartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (pressed)
                return;
            pressed = true;
            PromptMe(); 
        }
        void PromptMe()
        {
            EasyStorage.EasyStorageSettings.SetSupportedLanguages(Language.English);
            SharedSaveDevice sharedSaveDevice = new SharedSaveDevice();
            ScreenManager.Game.Components.Add(sharedSaveDevice);
            saveDevice = sharedSaveDevice;
            // Cancelling the selector or losing the device is answered with Force, so the player
            // is not let through without a storage device.
            sharedSaveDevice.DeviceSelectorCanceled += (object s, SaveDeviceEventArgs e) => e.Response = SaveDeviceEventResponse.Force;
            sharedSaveDevice.DeviceDisconnected += (object s, SaveDeviceEventArgs e) => e.Response = SaveDeviceEventResponse.Force;
            sharedSaveDevice.PromptForDevice();
            sharedSaveDevice.DeviceSelected += (object s, EventArgs e) => 
            {
                Global.SaveDevice = (EasyStorage.SaveDevice)s;
                this.ScreenManager.AddScreen(new MainMenuScreen(theme), ControllingPlayer); };
            ScreenManager.Game.Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this.ScreenManager.Game));
        }
        Vector2 startupTxtPos = new Vector2(0, 200);
		public override void Draw(GameTime gameTime)
		{
            base.Draw(gameTime);
            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(startupText, startupTxtPos, Color.White);
            ScreenManager.SpriteBatch.End();
        }
		public override void Update(GameTime gameTime,bool otherScreenHasFocus,bool coveredByOtherScreen)
		{
			base.Update(gameTime,otherScreenHasFocus,coveredByOtherScreen);
            // Returns at the first pad found holding A, so a lower-numbered pad wins when several
            // are pressed.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                if (GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed)
                {
                    ControllingPlayer = playerIndex;
                    return;
                }
            }
		}
	}
}
