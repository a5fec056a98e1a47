/*
 * Tests for world generation, ship files and mob movement that drive real game objects. Two tests
 * open a GameHarness, start a new game and read private fields such as the block table and mob
 * manager by name, so those field names must keep matching. The tests share the "Game" collection,
 * so xUnit runs them one at a time. The ship file test reads a data file and needs no harness.
 */
using System.Linq;
using DorvaBex.AI;
using DorvaBex.Map;
using DorvaBex.Objects;
using DorvaBex.Parse;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class WorldRulesTests
    {
        [Fact]
        public void ZonesAsteroidsAndTheWorldFillEveryTileFromTheBlockTable()
        {
            using (GameHarness h = new GameHarness())
            {
                GameplayScreen game = h.NewGame();
                Block[] blocks = GameHarness.Field<Block[]>(game, "allBlocks");
                Texture2D[] textures = GameHarness.Field<Texture2D[]>(game, "blockTextures");
                // Rock, taken from texture slot "r", is the only block below that may have a zero
                // Frequency.
                Block rock = blocks[Program.GetTextureSlot("r")];

                int suns = 2, planets = 5;
                // A zone built with the first flag true takes one sun from the count passed by
                // ref, so suns drops from 2 to 1, and its type is 3.
                Zone sun = new Zone(64, 64, ref suns, ref planets, true, false);
                Assert.Equal(3, sun.ZoneType);
                Assert.Equal(1, suns);
                // Twenty ordinary zones must each be type 0 or 1 and fill every tile, and
                // afterwards the planet count must still be 5.
                for (int i = 0; i < 20; i++)
                {
                    Zone zone = new Zone(64, 64, ref suns, ref planets, false, false);
                    Assert.InRange(zone.ZoneType, 0, 1);
                    Block[,] tiles = zone.Generate(ref textures, ref blocks, 0, 0);
                    Assert.DoesNotContain(null, tiles.Cast<Block>());
                }
                Assert.Equal(5, planets);

                Asteroid asteroid = new Asteroid(ref blocks);
                Block[,] grid = asteroid.Create();
                // Each asteroid tile must be rock or a block with nonzero Frequency, and its name
                // must map to an element index other than -1.
                Assert.All(grid.Cast<Block>(), b => Assert.True(b == rock || b.Frequency != 0));
                Assert.All(grid.Cast<Block>(), b => Assert.NotEqual(-1, new Entity().GetElement(b.Name)));
                // Remove is checked against the grid Create already returned, so that grid must
                // show SpaceTile blocks afterwards.
                asteroid.Remove(ref blocks);
                Assert.All(grid.Cast<Block>(), b => Assert.Equal("SpaceTile", b.Name));
                // Only the large size makes an asteroid more than 5 tiles wide.
                Assert.Contains(Enumerable.Range(0, 60).Select(i => new Asteroid(ref blocks).Width), width => width > 5);

                GameWorld world = new GameWorld();
                world.BlockW = world.BlockH = 256;
                string[] names = new string[5];
                Vector2[] locations = new Vector2[5];
                // The names and locations arrays hold one slot per planet and are filled through
                // ref.
                world.Generate(ref textures, ref blocks, 2, 5, ref names, ref locations);
                Assert.DoesNotContain(null, world.Tiles.Cast<Block>());
                // Slots left at Vector2.Zero are dropped, and each remaining location must lie
                // more than 64 * 16 = 1024 further along X than the one before.
                Vector2[] placed = locations.Where(l => l != Vector2.Zero).ToArray();
                for (int i = 1; i < placed.Length; i++)
                    Assert.True(placed[i].X - placed[i - 1].X > 64 * 16);
            }
        }

        [Fact]
        public void ShipFilesGiveSizeValueAndEveryBlockOnce()
        {
            ShipFile barge = new ShipFile("GameData/Mobs/ForSale/Barge.txt");
            barge.Load();
            // Barge.txt must give width 3, height 4 and value 5000.
            Assert.Equal(new[] { 3, 4, 5000 }, new[] { barge.width, barge.height, barge.value });
            string blocks = "";
            string next;
            // NextBlock yields the next block string per call and "" when done, so the 12 codes
            // read as four rows of three.
            while ((next = barge.NextBlock()) != "")
                blocks += next;
            Assert.Equal("tyt" + "sss" + "sss" + "sxs", blocks);
            Assert.Equal("", barge.NextBlock());
        }

        [Fact]
        public void MobsMoveWrapAndFindThePlanetUnderTheShip()
        {
            using (GameHarness h = new GameHarness())
            {
                GameplayScreen game = h.NewGame();
                MobManager mobs = GameHarness.Field<MobManager>(game, "mobManager");
                Entity player = new Entity();
                int attacking = -1;
                GameHarness.ParkEnemies(mobs, mobs.Mobs[0].MyShip.Pos);

                // A player 10,10 away from the first mob's ship counts as over a planet, and one
                // at -5000,-5000 does not.
                player.Pos = mobs.Mobs[0].MyShip.Pos + new Vector2(10, 10);
                mobs.Update(player, ref attacking);
                Assert.True(mobs.OverPlanet);
                player.Pos = new Vector2(-5000, -5000);
                mobs.Update(player, ref attacking);
                Assert.False(mobs.OverPlanet);

                int comet = mobs.Mobs.FindIndex(m => m.MyShip.Name == "Comet");
                Entity cometShip = mobs.Mobs[comet].MyShip;
                cometShip.Velocity = new Vector2(5, 5);
                // The comet starts just inside the 1024 * 16 edge moving 5,5, and one update must
                // leave it at 1,1.
                cometShip.Pos = new Vector2(1024 * 16 - 1, 1024 * 16 - 1);
                mobs.Update(player, ref attacking);
                Assert.Equal(new Vector2(1, 1), cometShip.Pos);

                int enemy = mobs.Mobs.FindIndex(m => m.MyShip.ConcatName != null);
                Entity enemyShip = mobs.Mobs[enemy].MyShip;
                Vector2 oldEnd = mobs.MobEndPositions[enemy];
                // Setting the end to the current position makes the next update set a new route:
                // start becomes the current position, the end moves, and attacking stays -1.
                mobs.MobEndPositions[enemy] = enemyShip.Pos;
                mobs.Update(player, ref attacking);
                Assert.Equal(enemyShip.Pos, mobs.MobStartPositions[enemy]);
                Assert.NotEqual(enemyShip.Pos, mobs.MobEndPositions[enemy]);
                Assert.Equal(-1, attacking);

                GameHarness.ParkEnemies(mobs, enemyShip.Pos, enemyShip);
                // A player 30,30 away from this enemy makes Update set attacking to the enemy's
                // index.
                player.Pos = enemyShip.Pos + new Vector2(30, 30);
                mobs.Update(player, ref attacking);
                Assert.Equal(enemy, attacking);

                // RemoveMob must shift later mobs down one index, lower MobsToHandle by one and
                // keep both position lists the same length as Mobs.
                int count = mobs.MobsToHandle;
                Mob next = mobs.Mobs[enemy + 1];
                mobs.RemoveMob(enemy);
                Assert.Equal(count - 1, mobs.MobsToHandle);
                Assert.Same(next, mobs.Mobs[enemy]);
                Assert.Equal(mobs.Mobs.Count, mobs.MobStartPositions.Count);
                Assert.Equal(mobs.Mobs.Count, mobs.MobEndPositions.Count);
            }
        }
    }
}
