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
        static readonly Keys[] prompts = { Keys.A, Keys.B, Keys.X, Keys.Y };

        /// <summary>
        /// Puts the ship over the first asteroid tile found on the map.
        /// </summary>
        internal static void FlyToAsteroid(GameHarness h, GameplayScreen game)
        {
            GameWorld world = GameHarness.Field<GameWorld>(game, "gameworld");
            for (int x = 8; x < 1000; x++)
                for (int y = 8; y < 1000; y++)
                    if (world.Tiles[x, y].Name != "SpaceTile")
                    {
                        h.Screens.Player.Pos = new Vector2(x * 16, y * 16) - h.Screens.Player.CenterPoint;
                        h.Frame();
                        return;
                    }
        }

        [Fact]
        public void MiningAnAsteroidPutsOreInTheHoldAndListsIt()
        {
            using (GameHarness h = new GameHarness())
            {
                GameplayScreen game = h.NewGame();
                FlyToAsteroid(h, game);
                h.Press(Keys.X);
                MiningScreen mining = h.WaitFor<MiningScreen>();

                h.RunUntil(() =>
                {
                    if (h.Top == mining)
                        h.Press(prompts[GameHarness.Field<int>(mining, "REGBtn")]);
                    return h.Top is PopupBoxScreen;
                }, 60);

                Entity ship = h.Screens.Player;
                int mined = ship.Elements.Sum();
                Assert.True(mined > 0);
                string report = GameHarness.Field<string>(h.Top, "message");
                Assert.Contains("+ ", report);
                Assert.Equal(mined.ToString(), ship.StrElements.Select(int.Parse).Sum().ToString());
            }
        }
    }
}
