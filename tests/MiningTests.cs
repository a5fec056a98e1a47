/*
 * Moves the ship onto asteroid tiles and plays mining rounds, pressing each prompt while its time
 * lasts, then checks the ore in the hold. FlyToAsteroid and MineEveryColumn are shared helpers.
 * The first scans the tile grid and places the ship. The second opens the MiningScreen with X and
 * answers prompts by reading the screen's REGBtn and watch fields until a PopupBoxScreen report
 * appears. One test paints its own asteroid tiles at the map edges, and another checks that a new
 * game's round uses only that game's blocks.
 */
using System.Diagnostics;
using System.Linq;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class MiningTests
    {
        /// <summary>
        /// Indexed by the screen's REGBtn value, so positions 0 to 3 must follow the order in which
        /// the round numbers its buttons.
        /// </summary>
        static readonly Keys[] prompts = { Keys.A, Keys.B, Keys.X, Keys.Y };

        /// <summary>
        /// Puts the ship over the first asteroid tile found on the map, or over the one that starts
        /// the longest run of asteroid tiles along a row.
        /// </summary>
        internal static void FlyToAsteroid(GameHarness h, GameplayScreen game, bool widest = false)
        {
            GameWorld world = GameHarness.Field<GameWorld>(game, "gameworld");
            Point best = Point.Zero;
            int bestRun = 0;
            // The scan starts at 8 so that x - 1 stays in range, and it runs x outer and y inner,
            // so "first" means lowest x, then lowest y.
            for (int x = 8; x < 1000; x++)
                for (int y = 8; y < 1000; y++)
                    if (Program.IsNotEnvironmentTile(world.Tiles[x, y].Name) && !Program.IsNotEnvironmentTile(world.Tiles[x - 1, y].Name))
                    {
                        int run = 0;
                        while (Program.IsNotEnvironmentTile(world.Tiles[x + run, y].Name))
                            run++;
                        if (run > bestRun)
                        {
                            best = new Point(x, y);
                            bestRun = run;
                        }
                        // Setting both to 1000 ends the inner loop at once and makes x++ leave the
                        // outer one, so only the first run is taken; for example, a first run of 3
                        // tiles at (40, 12) beats bestRun 0 and stops the scan there.
                        if (!widest)
                            x = y = 1000;
                    }
            // Tiles are 16 pixels, so tile (40, 12) maps to (640, 192), and subtracting
            // CenterPoint puts the ship's centre there rather than its corner.
            h.Screens.Player.Pos = new Vector2(best.X * 16, best.Y * 16) - h.Screens.Player.CenterPoint;
            // One frame lets the game see the new position before a round is opened.
            h.Frame();
        }

        /// <summary>
        /// Opens a mining round over the asteroid under the ship and presses every prompt in time.
        /// </summary>
        static void MineEveryColumn(GameHarness h)
        {
            h.Press(Keys.X);
            h.RunUntil(() => h.Top is MiningScreen);
            MiningScreen mining = (MiningScreen)h.Top;

            // The round rolls the next prompt in its update, before it reads the keys, so a key
            // is pressed only while the current column has time left.
            h.RunUntil(() =>
            {
                // 0.7 s is the cut-off used here for pressing within the current column.
                if (h.Top == mining && GameHarness.Field<Stopwatch>(mining, "watch").Elapsed.TotalSeconds < 0.7)
                    h.Press(prompts[GameHarness.Field<int>(mining, "REGBtn")]);
                // The round ends with its report popup on top, which stops the loop.
                return h.Top is PopupBoxScreen;
            }, 60);
        }

        [Fact]
        public void MiningAnAsteroidPutsOreInTheHoldAndListsIt()
        {
            using (GameHarness h = new GameHarness())
            {
                GameplayScreen game = h.NewGame();
                FlyToAsteroid(h, game);
                MineEveryColumn(h);

                Entity ship = h.Screens.Player;
                int mined = ship.Elements.Sum();
                Assert.True(mined > 0);
                string report = GameHarness.Field<string>(h.Top, "message");
                Assert.Contains("+ ", report);
                // StrElements hold the counts as text, and their parsed sum must match the sum of
                // the counts.
                Assert.Equal(mined.ToString(), ship.StrElements.Select(int.Parse).Sum().ToString());
            }
        }

        [Fact]
        public void AsteroidsAtTheRightAndBottomMapEdgesAreMinedToTheEnd()
        {
            using (GameHarness h = new GameHarness())
            {
                GameplayScreen game = h.NewGame();
                GameWorld world = GameHarness.Field<GameWorld>(game, "gameworld");
                Block[] blocks = GameHarness.Field<Block[]>(game, "allBlocks");
                Entity ship = h.Screens.Player;
                // Carbon fills columns 1020-1023 of rows 500-503, and columns 500-502 of rows
                // 1020-1023, in empty space.
                for (int a = 1008; a < 1024; a++)
                    for (int b = 496; b < 508; b++)
                    {
                        world.Tiles[a, b] = blocks[Program.GetTextureSlot(a >= 1020 && b >= 500 && b <= 503 ? "a" : "n")];
                        // The second line writes tiles[b, a], so its asteroid is 3 columns wide
                        // (500-502) and 4 rows tall (1020-1023) at the bottom edge.
                        world.Tiles[b, a] = blocks[Program.GetTextureSlot(a >= 1020 && b >= 500 && b <= 502 ? "a" : "n")];
                    }

                // Each point lies inside one painted block: (1021, 501) at the right edge and
                // (501, 1021) at the bottom.
                foreach (Point tile in new[] { new Point(1021, 501), new Point(501, 1021) })
                {
                    ship.Pos = new Vector2(tile.X * 16, tile.Y * 16) - ship.CenterPoint;
                    GameHarness.ParkEnemies(GameHarness.Field<MobManager>(game, "mobManager"), ship.Pos);
                    h.Frame();
                    MineEveryColumn(h);
                    // Enter closes the report before the next round.
                    h.Press(Keys.Enter);
                    h.WaitFor<GameplayScreen>();
                }
                // 4 x 4 = 16 tiles on the right and 3 x 4 = 12 at the bottom give 28 Carbon, so
                // every painted tile was mined, including those in the last map column and row.
                Assert.Equal(16 + 12, ship.Elements[ship.GetElement("Carbon")]);
            }
        }

        [Fact]
        public void AGameQuitOverAWideAsteroidLeavesNoTileInTheNextGamesRound()
        {
            using (GameHarness h = new GameHarness())
            {
                // With widest set, the ship goes to the longest run, which puts the most tiles
                // into that round.
                FlyToAsteroid(h, h.NewGame(), true);
                h.Press(Keys.Escape);
                h.WaitFor<PauseMenuScreen>();
                h.Choose(2);
                h.WaitFor<MessageBoxScreen>();
                h.Press(Keys.Enter);
                h.WaitFor<MainMenuScreen>();
                // Starting a new game shows the tutorial popup first, and Enter closes it.
                h.Choose(0);
                h.WaitFor<PopupBoxScreen>();
                h.Press(Keys.Enter);

                GameplayScreen game = h.WaitFor<GameplayScreen>();
                FlyToAsteroid(h, game);
                h.Press(Keys.X);
                Block[,] round = GameHarness.Field<Block[,]>(h.WaitFor<MiningScreen>(), "asteroid");
                Block[] blocks = GameHarness.Field<Block[]>(game, "allBlocks");
                // Every tile of the new round is found in the new game's allBlocks, so nothing
                // from the quit game's asteroid carries over.
                Assert.All(round.Cast<Block>(), tile => Assert.Contains(tile, blocks));
            }
        }
    }
}
