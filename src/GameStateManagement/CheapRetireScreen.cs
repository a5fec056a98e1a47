/*
 * Menu screen shown when the player retires to a mining colony; construction starts the given
 * pause song on repeat and offers a single entry that returns to the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace GameStateManagement
{
	class CheapRetireScreen : MenuScreen
	{
        Song menutheme;
		public CheapRetireScreen(Song pausetheme, Song theme) : base("You retired to a mining colony!")
		{
			MenuEntry quitGameMenuEntry = new MenuEntry("return to main menu");
            menutheme = theme;            
			quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            MenuEntries.Add(quitGameMenuEntry);
            MediaPlayer.Play(pausetheme);
            MediaPlayer.IsRepeating = true;
            planetNum = 1;
		}
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The theme kept at construction is handed to the new MainMenuScreen, loaded through
            // LoadingScreen.
            LoadingScreen.Load(ScreenManager, false, null, backgroundTexture, new GameScreen[] { new MainMenuScreen(menutheme) });             
        }
    }
}
