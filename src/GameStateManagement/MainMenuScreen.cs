/*
 * Builds the five-entry main menu, starts its theme looping, and draws two centered images over
 * the menu. New game and load both stop the music and hand a GameplayScreen to LoadingScreen. High
 * scores and credits push popup boxes over this screen. Exit asks for confirmation before stopping
 * the music and quitting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using DorvaBex;
using DorvaBex.AI;
using DorvaBex.Objects;
using Microsoft.Xna.Framework.Media;

namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields
        Song menutheme;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen(Song theme) :
            base("a c  i   d /// d r i f t")
        {
            // Create our menu entries.
            MenuEntry newGameMenuEntry = new MenuEntry("n e w  g a m e");
            MenuEntry loadMenuEntry = new MenuEntry("l o a d  s a v e");
            MenuEntry highScoreMenuEntry = new MenuEntry("h i g h  s c o r e s");
            MenuEntry creditsMenuEntry = new MenuEntry("c r e d i t s");
            MenuEntry exitMenuEntry = new MenuEntry("e x i t  g a m e");

            // Hook up menu event handlers.
            newGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            loadMenuEntry.Selected += LoadEntrySelected;
            highScoreMenuEntry.Selected += HighScoreMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsEntrySelected;
            // Exit is routed to the OnCancel override below, so choosing it opens the exit
            // confirmation rather than quitting at once.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(newGameMenuEntry);
            MenuEntries.Add(loadMenuEntry);
            MenuEntries.Add(highScoreMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            // Theme
            menutheme = theme;
            this.isMainMenu = true;
            // With IsRepeating set, the theme loops until a handler below calls MediaPlayer.Stop.
            Microsoft.Xna.Framework.Media.MediaPlayer.Play(menutheme);
            MediaPlayer.IsRepeating = true;

        }

        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager.SpriteBatch.Begin();
            // Each image is centered horizontally: x is half the screen width less half the image
            // width, so a 400-pixel image with SCREENWIDTH 1280 sits at x = 440. The menu is drawn
            // by base.Draw first, so these images appear on top.
            ScreenManager.SpriteBatch.Draw(mainMenu, new Vector2(Global.SCREENWIDTH / 2 - mainMenu.Width/2, 125), Color.White);
            ScreenManager.SpriteBatch.Draw(solar, new Vector2(Global.SCREENWIDTH / 2 - solar.Width/2, 90), Color.White);
            ScreenManager.SpriteBatch.End();
        }
        #endregion

        #region Handle Input
        void HighScoreMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            try
            {
                //Read the high score file and calculate results.
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_HighScore))
                {
                    // Constructing the manager reads the file; the popup gets the formatted rows
                    // and limit as its second argument.
                    HighScoreManager highScore = new HighScoreManager();
                    PopupBoxScreen highScoreScreen =
                        new PopupBoxScreen(highScore.Read(), highScore.limit, true);
                    ScreenManager.AddScreen(highScoreScreen, ControllingPlayer);
                }
                else
                {
                    // With no file there are no scores yet, so a fixed message is shown; an
                    // exception while checking or reading is caught and nothing is shown.
                    ScreenManager.AddScreen(new PopupBoxScreen("No recorded High Scores!", 1, true), ControllingPlayer);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Music stops before loading; the gameplay screen is built with -1 here, while
            // LoadEntrySelected passes 1 once a save file exists.
            MediaPlayer.Stop();
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, backgroundTexture,
        new GameScreen[] { new GameplayScreen(-1) });
        }

        void LoadEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // When Guide reports trial mode and WINDOWSFLAG is false, loading is refused with a
            // popup.
            if (Guide.IsTrialMode && !Global.WINDOWSFLAG)
            {
                ScreenManager.AddScreen(new PopupBoxScreen("You cannot load games in trial mode!", 1, true), ControllingPlayer);
            }
            else
            {
                try
                {
                    // The file check and the load share one try block, so an exception in either
                    // shows the same missing-save message as an absent file.
                    if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_Game))
                    {
                        MediaPlayer.Stop();
					    LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, backgroundTexture,
					        new GameScreen[] { new GameplayScreen(1) });
                    }
                    else
                    {
                        ScreenManager.AddScreen(new PopupBoxScreen("No save file exists. Start a new game!", 1, true), ControllingPlayer);
                    }
                }
                catch
                {
                    ScreenManager.AddScreen(new PopupBoxScreen("No save file exists. Start a new game!", 1, true), ControllingPlayer);
                }
            }
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string Credits;

            // The path is relative to the working directory, and the whole file becomes the popup
            // text.
            System.IO.TextReader reader = new System.IO.StreamReader("GameData/Credits.txt");
            Credits = reader.ReadToEnd();
            reader.Close();

            // This popup passes false as its third argument, where the other popups in this screen
            // pass true.
            ScreenManager.AddScreen(new PopupBoxScreen(Credits, 1, false), ControllingPlayer);
        }
        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the sample.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are you sure you want to exit the game?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            // Only acceptance is handled, so the game exits just when the player confirms.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Stops the music, then asks the game to exit through the screen manager's Game
            // reference.
            MediaPlayer.Stop();
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
