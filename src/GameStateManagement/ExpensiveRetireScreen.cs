using Microsoft.Xna.Framework.Media;

namespace GameStateManagement
{
    /// <summary>
    /// End screen after retiring to a private moon, the twin of CheapRetireScreen.
    /// </summary>
    class ExpensiveRetireScreen : MenuScreen
    {
        Song menutheme;
        public ExpensiveRetireScreen(Song pausetheme, Song theme) : base("You retired to a private moon!")
        {
            MenuEntry quitGameMenuEntry = new MenuEntry("return to main menu");
            menutheme = theme;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            MenuEntries.Add(quitGameMenuEntry);
            MediaPlayer.Play(pausetheme);
            MediaPlayer.IsRepeating = true;
            planetNum = 2;
        }
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, backgroundTexture, new GameScreen[] { new MainMenuScreen(menutheme) });
        }
    }
}
