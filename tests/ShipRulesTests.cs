/*
 * Checks the starting Barge's own rules and a combat hit, with no menus beyond starting a game.
 * The first test works on cargo, fuel, credits, gun positions and rotation through Entity's
 * methods. The second builds a CombatScreen by hand and uses reflection to call its non-public
 * CheckForMissileCollisions, with missiles placed inside a target rectangle.
 */
using System;
using System.Reflection;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class ShipRulesTests
    {
        [Fact]
        public void CargoFuelCreditsGunsAndRotationOfTheStartingShip()
        {
            using (GameHarness h = new GameHarness())
            {
                h.NewGame();
                Entity ship = h.Screens.Player;

                Assert.Equal(36, ship.CargoSpace);
                ship.Elements[0] = 35;
                // Free cargo is 36 minus the sum of Elements: 35 leaves 1, 35 + 1 fills the hold,
                // and 35 + 1 + 4 = 40 gives -4.
                Assert.True(ship.IsCargoSpaceAvailable());
                ship.Elements[1] = 1;
                Assert.False(ship.IsCargoSpaceAvailable());
                ship.Elements[2] = 4;
                Assert.Equal(-4, ship.AmtCargoSpaceAvailable());

                ship.Acceleration = 0.5f;
                ship.DrainFuel();
                // At acceleration 0.5, one DrainFuel takes 0.0005 from the full tank of 10.
                Assert.Equal(10 - 0.0005f, ship.CurrentFuel, 5);
                ship.CurrentFuel = 8.4f;
                Assert.Equal("100%", ship.GetFuel());
                // The percent is fuel against the maximum of 10, so 8.4 gives 84.
                Assert.Equal(84, ship.GetFuelPercent());
                ship.CurrentFuel = 8.0f;
                Assert.Equal("80%", ship.GetFuel());

                ship.ChangeCredits(-3000);
                // Credits may go below zero: 2500 - 3000 = -500.
                Assert.Equal(-500, ship.Credits);
                Assert.Equal("-500 cr.", ship.StrCredits);

                Assert.Equal(new[] { new Vector2(0, 0), new Vector2(32, 0) }, ship.ReturnGunPositions());

                Vector2 corner = ship.Grid[0, 0].Pos;
                ship.Rotation = 0;
                ship.Rotate(-0.5f);
                // Rotation wraps into 0 to 2π: 0 - 0.5 becomes 2π - 0.5, and adding 1.0 wraps past
                // 2π to 0.5.
                Assert.Equal(MathHelper.TwoPi - 0.5f, ship.Rotation, 4);
                Assert.NotEqual(corner, ship.Grid[0, 0].Pos);
                ship.Rotate(1.0f);
                Assert.Equal(0.5f, ship.Rotation, 4);
                // Restoring puts the grid back where it was before rotating, whatever the ship's
                // current Rotation.
                ship.RestoreOriginalGridPositions();
                Assert.Equal(corner, ship.Grid[0, 0].Pos);
            }
        }

        [Fact]
        public void MissileHitsDamageBothSidesByTheRatioOfTheirStructure()
        {
            using (GameHarness h = new GameHarness())
            {
                MobManager mobs;
                Entity enemy = EncounterTests.MeetEnemy(h, out mobs);
                Entity ship = h.Screens.Player;
                CombatScreen combat = new CombatScreen(ship, enemy, mobs, 0);
                h.Screens.AddScreen(combat, null);
                MethodInfo collide = typeof(CombatScreen).GetMethod("CheckForMissileCollisions", BindingFlags.NonPublic | BindingFlags.Instance);
                // The missiles at (510, 110) lie inside this 64 x 64 box at (500, 100).
                Rectangle target = new Rectangle(500, 100, 64, 64);

                GameHarness.Field<System.Collections.Generic.List<Vector2>>(combat, "playerMissiles").Add(new Vector2(510, 110));
                GameHarness.Field<System.Collections.Generic.List<float>>(combat, "playerMissileRot").Add(0);
                float enemyBefore = enemy.Structure;
                // The first rectangle is tested against player missiles and the second against
                // enemy missiles, and Rectangle.Empty leaves the other side out.
                collide.Invoke(combat, new object[] { target, Rectangle.Empty });
                // Player hits scale 12 by the ship's MaxStructure over the enemy's and are capped
                // at 10, so a ratio of 2 gives 24, cut to 10.
                Assert.Equal(enemyBefore - Math.Min((int)(12 * (ship.MaxStructure / enemy.MaxStructure)), 10), enemy.Structure);

                GameHarness.Field<System.Collections.Generic.List<Vector2>>(combat, "enemyMissiles").Add(new Vector2(510, 110));
                GameHarness.Field<System.Collections.Generic.List<float>>(combat, "enemyMissileRot").Add(0);
                float shipBefore = ship.Structure;
                collide.Invoke(combat, new object[] { Rectangle.Empty, target });
                // Enemy hits scale 16 the other way with no cap, and the missile is removed once
                // it hits.
                Assert.Equal(shipBefore - (int)(16 * (enemy.MaxStructure / ship.MaxStructure)), ship.Structure);
                Assert.Empty(GameHarness.Field<System.Collections.Generic.List<Vector2>>(combat, "enemyMissiles"));
            }
        }
    }
}
