using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DorvaBex;
using DorvaBex.AI;
using DorvaBex.Objects;
using Microsoft.Xna.Framework.Media;

namespace GameStateManagement
{
    /// <summary>
    /// The game over screen is displayed when the game ends and leads back to the main menu.
    /// </summary>
    class GameOverMenuScreen : MenuScreen
    {
        #region Fields
        Song menutheme;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public GameOverMenuScreen(Song pausetheme, Song theme) : base("GAME OVER")
        {
            // Create our menu entries.
            MenuEntry continueOptionsMenuEntry = new MenuEntry("return to main menu");
            // Keeps the menu theme so it can be passed to the main menu that is created later.
            menutheme = theme;
            this.isMainMenu = true;

            continueOptionsMenuEntry.Selected += QuitGameMenuEntrySelected;
            MenuEntries.Add(continueOptionsMenuEntry);
            
            // Plays the pause theme on repeat while the game-over screen is shown.
            MediaPlayer.Play(pausetheme);
            MediaPlayer.IsRepeating = true;
        }
        #endregion

        #region Input
        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // A fresh MainMenuScreen starts the menu theme again from its constructor.
            LoadingScreen.Load(ScreenManager, false, null, backgroundTexture,
                       new GameScreen[] { new MainMenuScreen(menutheme) });
        }
        #endregion
    }
}
