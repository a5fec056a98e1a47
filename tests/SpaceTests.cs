/*
 * Plays the open-space part of a game through the harness: starting a new game, flying with the
 * arrow keys, crossing the map edges, running out of fuel and flying to a waypoint. Each test sets
 * positions or fuel on the player Entity directly, runs frames, then checks the ship's state.
 * Positions are in pixels, 16 per tile on a 1024 x 1024 tile grid.
 */
using System.Linq;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class SpaceTests
    {
        [Fact]
        public void NewGameGeneratesTheMapAndPutsTheBargeAtPlanetLondon()
        {
            using (GameHarness h = new GameHarness())
            {
                h.MainMenu();
                h.Choose(0);
                // The tutorial popup sits on top of the new GameplayScreen, which is the bottom
                // screen at index 0.
                PopupBoxScreen tutorial = h.WaitFor<PopupBoxScreen>();
                GameplayScreen game = (GameplayScreen)h.Screens.GetScreens()[0];

                GameWorld world = GameHarness.Field<GameWorld>(game, "gameworld");
                Vector2[] planets = GameHarness.Field<Vector2[]>(game, "PlanetLocations");
                MobManager mobs = GameHarness.Field<MobManager>(game, "mobManager");
                Assert.Equal(1024, world.Tiles.GetLength(0));
                Assert.Equal(1024, world.Tiles.GetLength(1));
                Assert.DoesNotContain(Vector2.Zero, planets);
                // Mobs are counted by kind: 5 named Planet, 100 with a ConcatName and 106 whose
                // names start with Comet.
                Assert.Equal(5, mobs.Mobs.Count(m => m.MyShip.Name == "Planet"));
                Assert.Equal(100, mobs.Mobs.Count(m => m.MyShip.ConcatName != null));
                Assert.Equal(106, mobs.Mobs.Count(m => m.MyShip.Name.StartsWith("Comet")));
                Assert.Equal("Barge", h.Screens.Player.Name);
                // The Barge starts on the first planet, with Planet London as its waypoint.
                Assert.Equal(planets[0], h.Screens.Player.Pos);
                Assert.Equal("Planet London", h.Screens.Player.WayPointName);

                // Enter closes the tutorial and returns to gameplay.
                h.Press(Keys.Enter);
                h.WaitFor<GameplayScreen>();
            }
        }

        [Fact]
        public void ArrowKeysThrottleAndTurnWhileFuelDrains()
        {
            using (GameHarness h = new GameHarness())
            {
                h.NewGame();
                Entity ship = h.Screens.Player;
                Vector2 start = ship.Pos;

                h.Hold(Keys.Up, Keys.Right);
                h.RunFor(1);
                // One more frame runs after release so that the checks see the ship's state after
                // the keys are let go.
                h.Release(Keys.Up, Keys.Right);
                h.Frame();

                Assert.True(ship.Acceleration > 0);
                Assert.NotEqual(0, ship.Rotation);
                Assert.NotEqual(start, ship.Pos);
                Assert.True(ship.CurrentFuel < ship.MaxFuel);
            }
        }

        [Fact]
        public void TheMapWrapsAtItsEdges()
        {
            using (GameHarness h = new GameHarness())
            {
                h.NewGame();
                Entity ship = h.Screens.Player;
                ship.Acceleration = 0.5f;
                // The map is 1024 x 16 = 16384 pixels wide, so 16389 is 5 past the right edge and
                // must come back near x = 0.
                ship.Pos = new Vector2(1024 * 16 + 5, 300);
                h.Frame();
                Assert.True(ship.Pos.X < 20);

                // Likewise, y = -5 is above the top edge and must come back near 16384.
                ship.Pos = new Vector2(300, -5);
                h.Frame();
                Assert.True(ship.Pos.Y > 1024 * 16 - 20);
            }
        }

        [Fact]
        public void OutOfFuelTheShipIsTowedToItsSpawnFor5000Credits()
        {
            using (GameHarness h = new GameHarness())
            {
                h.NewGame();
                Entity ship = h.Screens.Player;
                ship.Pos += new Vector2(3000, 3000);
                // Fuel below zero triggers the tow in the next frame.
                ship.CurrentFuel = -0.1f;
                h.Frame();

                Assert.Equal(ship.SpawnPos, ship.Pos);
                // The tow costs 5000 from the starting 2500, leaving -2500, and refills the tank.
                Assert.Equal(2500 - 5000, ship.Credits);
                Assert.Equal(ship.MaxFuel, ship.CurrentFuel);
                Assert.IsType<PopupBoxScreen>(h.Top);
            }
        }

        [Fact]
        public void WithAWaypointSetTheShipFliesThereAndStops()
        {
            using (GameHarness h = new GameHarness())
            {
                GameplayScreen game = h.NewGame();
                Entity ship = h.Screens.Player;
                GameHarness.ParkEnemies(GameHarness.Field<MobManager>(game, "mobManager"), ship.Pos);
                // The waypoint is about 721 pixels away: 600 left and 400 down.
                ship.WayPoint = ship.Pos + new Vector2(-600, 400);
                ship.GoingToWayPoint = true;

                // The game clears GoingToWayPoint itself on arrival, which ends the loop.
                h.RunUntil(() => !ship.GoingToWayPoint);

                // Arrival means within 48 pixels, with the throttle at zero.
                Assert.True(Vector2.Distance(ship.Pos, ship.WayPoint) < 48);
                Assert.Equal(0, ship.Acceleration);
            }
        }
    }
}
