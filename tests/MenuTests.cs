/*
 * Drives the game's menus through a GameHarness by pressing keys and picking entries, then checks
 * which screen is on top and the text of the popups it shows. Each test builds its own harness in
 * a using block, and all tests share the "Game" collection. The save-and-load test turns trial
 * mode off and changes the current culture, then puts both back in a finally block so the other
 * tests start from the same state. Popup text is read from a field named message through
 * GameHarness.Field.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Returns the popup's message field, which holds the prompt text followed by the "\n
        /// OK" line seen in the expected strings.
        /// </summary>
        static string Message(GameScreen popup)
        {
            return GameHarness.Field<string>(popup, "message");
        }

        [Fact]
        public void PauseResumesAndQuitAsksBeforeLeavingForTheMainMenu()
        {
            using (GameHarness h = new GameHarness())
            {
                h.NewGame();
                h.Press(Keys.Escape);
                h.WaitFor<PauseMenuScreen>();
                h.Choose(0);
                h.WaitFor<GameplayScreen>();

                h.Press(Keys.Escape);
                h.WaitFor<PauseMenuScreen>();
                // The leave entry asks before leaving, and with no save made the prompt warns that
                // the game is unsaved.
                h.Choose(2);
                Assert.Equal("Do you want to leave without saving?\n    OK", Message(h.WaitFor<MessageBoxScreen>()));
                // Escape cancels the prompt and returns to the pause menu with the same entry
                // still selected, so the Enter below opens the prompt again.
                h.Press(Keys.Escape);
                h.WaitFor<PauseMenuScreen>();
                h.Press(Keys.Enter);
                h.WaitFor<MessageBoxScreen>();
                h.Press(Keys.Enter);
                h.WaitFor<MainMenuScreen>();
                // After accepting, one screen is left on the stack, so the gameplay and pause
                // screens are gone along with the prompt.
                Assert.Single(h.Screens.GetScreens());
            }
        }

        [Fact]
        public void InTrialModeSavingAndLoadingAreRefused()
        {
            using (GameHarness h = new GameHarness())
            {
                // The harness starts in trial mode, and this test relies on that.
                Assert.True(Guide.IsTrialMode);
                h.NewGame();
                h.Press(Keys.Escape);
                PauseMenuScreen pause = h.WaitFor<PauseMenuScreen>();
                h.Choose(1);
                // In trial the save entry relabels itself instead of saving, and the file check
                // below confirms that nothing was written.
                Assert.Equal("cannot save in trial!", GameHarness.Field<System.Collections.Generic.List<MenuEntry>>(pause, "menuEntries")[1].Text);
                Assert.False(Global.SaveDevice.FileExists(Global.containerName, Global.fileName_Game));

                // Down moves from the save entry to the leave entry.
                h.Press(Keys.Down);
                h.Press(Keys.Enter);
                h.WaitFor<MessageBoxScreen>();
                h.Press(Keys.Enter);
                h.WaitFor<MainMenuScreen>();
                h.Choose(1);
                Assert.Equal("You cannot load games in trial mode!\n    OK", Message(h.WaitFor<PopupBoxScreen>()));
            }
        }

        [Fact]
        public void ASavedGameLoadsBackFromTheMainMenu()
        {
            // Trial mode is off only inside this test, and the finally block turns it back on.
            Guide.SimulateTrialMode(false);
            // Saved under a locale that writes decimals with a comma.
            CultureInfo locale = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // With "." as the group separator, text such as "4321.5" read under this culture would
            // not come back as 4321.5, so the position check below fails if saving and loading
            // format numbers differently.
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                using (GameHarness h = new GameHarness())
                {
                    GameplayScreen game = h.NewGame();
                    Entity ship = h.Screens.Player;
                    ship.ChangeCredits(1234);
                    ship.Elements[3] = 7;
                    ship.Pos = new Vector2(4321.5f, 1234.25f);
                    ship.WayPointName = "Planet Tokyo";
                    Vector2[] planets = GameHarness.Field<Vector2[]>(game, "PlanetLocations");
                    GameWorld world = GameHarness.Field<GameWorld>(game, "gameworld");
                    // Snapshot of the map: one string per x, joining the Slot of tiles y = 0 to
                    // 1023, compared row by row after loading.
                    string[] rows = Enumerable.Range(0, 1024).Select(x => string.Concat(Enumerable.Range(0, 1024).Select(y => world.Tiles[x, y].Slot))).ToArray();

                    h.Press(Keys.Escape);
                    h.WaitFor<PauseMenuScreen>();
                    h.Choose(1);
                    Assert.True(Global.SaveDevice.FileExists(Global.containerName, Global.fileName_Game));
                    h.Press(Keys.Down);
                    h.Press(Keys.Enter);
                    // After a save the leave prompt is the plain one, not the unsaved warning seen
                    // in the first test.
                    Assert.Equal("Are you sure you want to leave the game?\n    OK", Message(h.WaitFor<MessageBoxScreen>()));
                    h.Press(Keys.Enter);
                    h.WaitFor<MainMenuScreen>();

                    h.Choose(1);
                    GameplayScreen loaded = h.WaitFor<GameplayScreen>();
                    Entity back = h.Screens.Player;
                    // The loaded player is a new entity, so the checks below compare values read
                    // back, not the object edited above.
                    Assert.NotSame(ship, back);
                    Assert.Equal("Barge", back.Name);
                    // The starting 2500 credits plus the 1234 added above give 3734.
                    Assert.Equal(3734, back.Credits);
                    Assert.Equal(7, back.Elements[3]);
                    Assert.Equal("7", back.StrElements[3]);
                    Assert.Equal(new Vector2(4321.5f, 1234.25f), back.Pos);
                    Assert.Equal("Planet Tokyo", back.WayPointName);
                    Assert.Equal(planets, GameHarness.Field<Vector2[]>(loaded, "PlanetLocations"));
                    GameWorld loadedWorld = GameHarness.Field<GameWorld>(loaded, "gameworld");
                    for (int x = 0; x < 1024; x++)
                        Assert.Equal(rows[x], string.Concat(Enumerable.Range(0, 1024).Select(y => loadedWorld.Tiles[x, y].Name == world.Tiles[x, y].Name ? world.Tiles[x, y].Slot : "?")));
                }
            }
            finally
            {
                Guide.SimulateTrialMode(true);
                CultureInfo.CurrentCulture = locale;
            }
        }

        [Fact]
        public void HighScoresShowTheRecordedTableOrSayThereIsNone()
        {
            using (GameHarness h = new GameHarness())
            {
                h.MainMenu();
                h.Choose(2);
                // With nothing recorded, the high-score entry shows this popup instead of a table.
                Assert.Equal("No recorded High Scores!\n    OK", Message(h.WaitFor<PopupBoxScreen>()));
                h.Press(Keys.Enter);
                h.WaitFor<MainMenuScreen>();

                HighScoreManager scores = new HighScoreManager();
                scores.AddScore("Barge", 300000);
                scores.Write();
                // The high-score entry is still selected, so Enter opens it again, now with the
                // written score.
                h.Press(Keys.Enter);
                string table = Message(h.WaitFor<PopupBoxScreen>());
                // The table lists five numbered rows, and unused rows read "<empty>" with two
                // spaces after the number.
                Assert.StartsWith("1. 300000cr. with a Barge\n2.  <empty>", table);
                Assert.Contains("5.  <empty>", table);
            }
        }

        [Fact]
        public void CreditsShowTheCreditsFile()
        {
            using (GameHarness h = new GameHarness())
            {
                h.MainMenu();
                h.Choose(3);
                // The credits popup shows the file's text unchanged.
                Assert.Equal(File.ReadAllText("GameData/Credits.txt"), Message(h.WaitFor<PopupBoxScreen>()));
            }
        }
    }
}
