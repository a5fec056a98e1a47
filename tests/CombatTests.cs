/*
 * Drives whole fights through GameHarness. Each test starts from an encounter, attacks, waits for
 * the combat screen's tickingDown field to clear, and then ends the fight one way or the other.
 * Private fields are read and written through reflection.
 */
using System.Reflection;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class CombatTests
    {
        /// <summary>
        /// Reuses EncounterTests to reach the enemy and enter combat. It returns only once
        /// tickingDown is false, so the steps that follow run during live combat.
        /// </summary>
        static CombatScreen Fight(GameHarness h, out Entity enemy, out MobManager mobs)
        {
            enemy = EncounterTests.MeetEnemy(h, out mobs);
            CombatScreen combat = EncounterTests.Attack(h);
            h.RunUntil(() => !GameHarness.Field<bool>(combat, "tickingDown"));
            return combat;
        }

        /// <summary>
        /// Steers the player's ship under the enemy's, as a player lines up a shot.
        /// </summary>
        static void LineUp(CombatScreen combat)
        {
            // Only the X coordinate is taken from the enemy; Y is fixed at 550.
            typeof(CombatScreen).GetField("playerPos", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(combat, new Vector2(GameHarness.Field<Vector2>(combat, "enemyPos").X, 550));
        }

        [Fact]
        public void DestroyingTheEnemyPaysCreditsAndRemovesItFromTheMap()
        {
            using (GameHarness h = new GameHarness())
            {
                Entity enemy;
                MobManager mobs;
                CombatScreen combat = Fight(h, out enemy, out mobs);
                int count = mobs.Mobs.Count;
                // Sets the damage one short of the enemy's structure; the run below waits until
                // that structure reaches zero.
                enemy.SetDamage((int)enemy.Structure - 1);

                h.Hold(Keys.Space);
                // The ship is lined up again on every frame, because the game moves it between
                // frames.
                h.RunUntil(() => { LineUp(combat); return enemy.Structure <= 0; });
                h.Release(Keys.Space);
                PopupBoxScreen reward = h.WaitFor<PopupBoxScreen>();

                Assert.Contains("credits for winning", GameHarness.Field<string>(reward, "message"));
                // The game-over test records a score of 2500cr., so ending above 2500 shows that
                // the reward was paid.
                Assert.True(h.Screens.Player.Credits > 2500);
                Assert.Equal(count - 1, mobs.Mobs.Count);
                Assert.DoesNotContain(mobs.Mobs, m => m.MyShip == enemy);
                h.Press(Keys.Enter);
                h.WaitFor<GameplayScreen>();
            }
        }

        [Fact]
        public void DestroyedByTheEnemyTheScoreIsRecordedAndTheGameIsOver()
        {
            using (GameHarness h = new GameHarness())
            {
                Entity enemy;
                MobManager mobs;
                CombatScreen combat = Fight(h, out enemy, out mobs);
                Entity ship = h.Screens.Player;
                ship.SetDamage((int)ship.MaxStructure - 1);

                // The ship starts one point short of its maximum structure and is kept in line
                // each frame until its structure reaches zero.
                h.RunUntil(() => { LineUp(combat); return ship.Structure <= 0; });
                h.WaitFor<GameOverMenuScreen>();
                // The score is read back from the harness's own save folder.
                Assert.Contains("2500cr. with a Barge", new HighScoreManager().Read());

                h.Press(Keys.Enter);
                h.WaitFor<MainMenuScreen>();
            }
        }
    }
}
