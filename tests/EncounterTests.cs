/*
 * Drives encounters through GameHarness. MeetEnemy sets up a meeting by moving the ship, the
 * chosen enemy and every other enemy directly. The tests then select attack, flee or surrender
 * from the encounter menu. The flee test seeds Program.Rand so that each outcome is certain.
 */
using System;
using System.Linq;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class EncounterTests
    {
        /// <summary>
        /// Flies the ship away from the planets and brings the first enemy alongside it.
        /// </summary>
        internal static Entity MeetEnemy(GameHarness h, out MobManager mobs)
        {
            GameplayScreen game = h.NewGame();
            mobs = GameHarness.Field<MobManager>(game, "mobManager");
            Entity ship = h.Screens.Player;
            ship.Pos = ship.SpawnPos + new Vector2(3000, 3000);
            // The same ConcatName test is how ParkEnemies recognises enemies.
            int index = mobs.Mobs.FindIndex(m => m.MyShip.ConcatName != null);
            Entity enemy = mobs.Mobs[index].MyShip;
            GameHarness.ParkEnemies(mobs, ship.Pos, enemy);
            // The enemy is placed 20 units from the ship on each axis and its end position is set
            // far beyond the ship.
            enemy.Pos = ship.Pos - new Vector2(20, 20);
            mobs.MobEndPositions[index] = ship.Pos + new Vector2(5000, 5000);
            h.WaitFor<EncounterScreen>();
            return enemy;
        }

        /// <summary>
        /// Chooses attack in the encounter and confirms it.
        /// </summary>
        internal static CombatScreen Attack(GameHarness h)
        {
            // The first Enter selects the top entry and opens a MessageBoxScreen; the second Enter
            // accepts it.
            h.Press(Keys.Enter);
            h.WaitFor<MessageBoxScreen>();
            h.Press(Keys.Enter);
            return h.WaitFor<CombatScreen>();
        }

        /// <summary>
        /// A seed whose first two rolls of 1 to 99 let the player flee or not.
        /// </summary>
        static int FleeSeed(bool escapes)
        {
            // The loop has no upper bound and returns the first seed that works, starting from 0.
            for (int seed = 0; ; seed++)
            {
                Random r = new Random(seed);
                // Next(1, 100) yields 1 to 99. The search assumes the enemy's roll comes first and
                // that only a strictly higher player roll escapes, so a tie counts as a failure.
                int mob = r.Next(1, 100), player = r.Next(1, 100);
                if ((player > mob) == escapes)
                    return seed;
            }
        }

        [Fact]
        public void AttackingAsksFirstThenStartsCombat()
        {
            using (GameHarness h = new GameHarness())
            {
                MobManager mobs;
                Entity enemy = MeetEnemy(h, out mobs);
                CombatScreen combat = Attack(h);
                Assert.Same(enemy, GameHarness.Field<Entity>(combat, "enemy"));
            }
        }

        [Fact]
        public void FleeingEitherEscapesToSpawnOrFailsIntoCombat()
        {
            using (GameHarness h = new GameHarness())
            {
                MobManager mobs;
                MeetEnemy(h, out mobs);
                Entity ship = h.Screens.Player;
                // Rand is replaced before the choice so that the flee check consumes the seeded
                // rolls.
                Program.Rand = new Random(FleeSeed(true));
                // Choose(1) presses Down once and then Enter, selecting the second entry.
                h.Choose(1);
                Assert.Equal(ship.SpawnPos, ship.Pos);
                Assert.Contains("You escaped", GameHarness.Field<string>(h.WaitFor<PopupBoxScreen>(), "message"));
            }
            // A fresh harness for the failure case, so nothing carries over from the escape.
            using (GameHarness h = new GameHarness())
            {
                MobManager mobs;
                MeetEnemy(h, out mobs);
                Program.Rand = new Random(FleeSeed(false));
                h.Choose(1);
                Assert.Contains("unable to escape", GameHarness.Field<string>(h.WaitFor<PopupBoxScreen>(), "message"));
                h.Press(Keys.Enter);
                h.WaitFor<CombatScreen>();
            }
        }

        [Fact]
        public void SurrenderingCostsAQuarterOfTheCredits()
        {
            using (GameHarness h = new GameHarness())
            {
                MobManager mobs;
                MeetEnemy(h, out mobs);
                Entity ship = h.Screens.Player;
                // 2500 + 1500 = 4000 credits; surrendering takes a quarter, 1000, which leaves the
                // 3000 asserted below.
                ship.ChangeCredits(1500);
                h.Choose(2);
                Assert.Equal(3000, ship.Credits);
                Assert.Equal(ship.SpawnPos, ship.Pos);
                Assert.Contains("You surrendered", GameHarness.Field<string>(h.WaitFor<PopupBoxScreen>(), "message"));
            }
        }
    }
}
