/*
 * Shows the pause menu with resume, save and quit entries, switches the music to a pause theme as
 * soon as it is built, and keeps the player, world, planet positions and menu theme for later use.
 * Saving writes a line-based text file through the global save device. The save entry's own label
 * also acts as state: it blocks repeat saves and picks which quit prompt is shown. Accepting the
 * quit prompt loads a new main menu that is handed the stored menu theme.
 */
using System.Linq;
using System.Text;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using Microsoft.Xna.Framework.Media;
using EasyStorage;
using DorvaBex;
using DorvaBex.Objects;

namespace GameStateManagement
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume, save or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        Song menutheme;
        Entity player;
        GameWorld world;
        Vector2[] planets;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(Song theme, Song pausetheme, Entity p, GameWorld w, Vector2[] PlanetLocations)
            : base("Paused")
        {
            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("r e s u m e");
            MenuEntry saveGameMenuEntry = new MenuEntry("s a v e");
            MenuEntry quitGameMenuEntry = new MenuEntry("q u i t");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            saveGameMenuEntry.Selected += SaveGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            // The save entry must stay at index 1, because the save and quit handlers read and
            // rewrite MenuEntries[1].Text to track the save result.
            MenuEntries.Add(saveGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
            
            menutheme = theme;

            player = p;

            world = w;

            planets = PlanetLocations;

            // Replaces whatever the media player was playing; the pause theme then loops until
            // something else is played.
            MediaPlayer.Play(pausetheme);
            MediaPlayer.IsRepeating = true;
        }


        #endregion

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager.SpriteBatch.Begin();
            // The left edge is 640 minus half the texture width, so a 400-wide texture starts at x
            // 440 and is centred on x 640; it is drawn after the base menu, so it sits on top.
            ScreenManager.SpriteBatch.Draw(solar, 
                new Vector2(640 - (solar.Width / 2), 320), Color.White);
            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Event handler for when the Save Game menu entry is selected.
        /// </summary>
        void SaveGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {        
            // Trial mode blocks saving unless the Windows flag is set, and the message goes into
            // the save entry's label.
            if(Guide.IsTrialMode && Global.WINDOWSFLAG == false)
            {
                MenuEntries[1].Text = "cannot save in trial!";
                return;
            }

            // After a successful save, further selections do nothing while the label still reads
            // the saved text.
            if (MenuEntries[1].Text == "s a v e d!")
                return;

            if (Global.SaveDevice.IsReady)
            {
                Global.SaveDevice.Save(Global.containerName, Global.fileName_Game, stream =>
                {
                    using (StreamWriter text = new StreamWriter(stream))
                    {
                        text.WriteLine(player.Name);
                        text.WriteLine(player.Credits);
                        text.WriteLine(player.Structure);
                        text.WriteLine(player.LaserWidth);
                        // Invariant culture keeps '.' as the decimal separator, so the comma
                        // between X and Y is the only comma on the line; a comma-decimal locale
                        // would otherwise write '1,5,2,5'.
                        text.WriteLine(player.Pos.X.ToString(CultureInfo.InvariantCulture)+","+player.Pos.Y.ToString(CultureInfo.InvariantCulture));
                        text.WriteLine(player.SpawnPos.X.ToString(CultureInfo.InvariantCulture) + "," + player.SpawnPos.Y.ToString(CultureInfo.InvariantCulture));
                        text.WriteLine(player.WayPointName);
                        text.WriteLine(player.WayPoint.X.ToString(CultureInfo.InvariantCulture) + "," + player.WayPoint.Y.ToString(CultureInfo.InvariantCulture));

                        // Writes exactly five planet lines and then seven element lines, so
                        // planets needs at least 5 entries and Elements at least 7.
                        for (int i = 0; i <= 4; i++)
                        {
                            text.WriteLine(planets[i].X.ToString(CultureInfo.InvariantCulture) + "," + planets[i].Y.ToString(CultureInfo.InvariantCulture));
                        }

                        for (int i = 0; i <= 6; i++)
                            text.WriteLine(player.Elements[i]);

                        // Save tiles
                        for (int y = 0; y <= 1023; y++)
                        {
                            // Each of the 1024 rows becomes one line of 1024 concatenated Slot
                            // values indexed [y, x], so row y of the grid is line y of this
                            // section.
                            StringBuilder tileString = new StringBuilder();
                            for (int x = 0; x <= 1023; x++)
                            {
                                tileString.Append(world.Tiles[y, x].Slot);
                            }
                            text.WriteLine(tileString.ToString());
                        }
                    }
                });
                // Set only after Save returns; the quit handler takes this label as proof that a
                // save happened.
                MenuEntries[1].Text = "s a v e d!"; 
            }
            else
            {
                MenuEntries[1].Text = "memory unit not found!";
                return;
            }
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string msg;
            // Only the saved and memory-unit-not-found labels give the plain prompt; the untouched
            // label and the trial message both produce the warning about leaving unsaved.
            if (MenuEntries[1].Text != "s a v e d!" &&
                MenuEntries[1].Text != "memory unit not found!")
                msg = "Do you want to leave without saving?";
            else
                msg = "Are you sure you want to leave the game?";

            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(msg);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }
        

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Swaps in a new main menu and passes it the menu theme kept from the constructor.
            LoadingScreen.Load(ScreenManager, false, null, backgroundTexture, new GameScreen[] { new MainMenuScreen(
                menutheme)});
        }
    }
}
