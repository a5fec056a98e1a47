/*
 * Builds one rectangular zone of Block tiles for the map. The constructor picks the zone type from
 * sun and planet budgets that the caller passes by reference, so each zone that claims one shrinks
 * the shared count. It then sets the asteroid limit and threshold for that type. Generate must run
 * afterwards: it allocates Tiles, scatters asteroids inside the border, then assigns a default
 * block to every cell still empty.
 */
using Microsoft.Xna.Framework;
using DorvaBex.Objects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
namespace DorvaBex.Map
{
    class Zone
    {
        /// <summary>
        /// The numeric order matters: ZoneType stores these as plain ints, Rand.Next(0, 4) can
        /// yield any of the four, and the fallback Rand.Next(2) yields only BaseZone or MiningZone.
        /// </summary>
        private enum ZoneTypes
        {
            BaseZone,
            MiningZone,
            PlanetZone,
            SunZone
        }
        private int BlockW;
        private int BlockH;
        public int ZoneType;
        public Block[,] Tiles;
        private int Border = 6;    
        private float AsteroidProbability = 0;
        private int AsteroidLimit = 0;
        private const float SunSizeRelativeToZone = 0.9f;
        private const float PlanetSizeRelativeToZone = 0.7f;
        public Zone(int width, int height, ref int MaxSuns, ref int MaxPlanets,bool GenerateSuns, bool GeneratePlanets)
        {
            BlockW = width;
            BlockH = height;
            int zoneTypeMax = 4; // number of zonetypes
            // A sun is taken directly only while more than one remains in the budget; with exactly
            // one left, the random draw below can still take it.
            if (GenerateSuns && MaxSuns > 1) // sun zone
            {
                ZoneType = (int)ZoneTypes.SunZone; 
                MaxSuns--;
            }
            else 
            {
                bool found = true;              
                // Every branch ends the loop, by clearing found or by break, so the body runs
                // once.
                while (found)
                {
                    ZoneType = Program.Rand.Next(0, zoneTypeMax); // get a zonetype
                    if (ZoneType == (int)ZoneTypes.PlanetZone && MaxPlanets > 0 && !GenerateSuns && GeneratePlanets)           // planet zone                                               
                    { MaxPlanets--; found = false; }                                                                    
                    else if (ZoneType == (int)ZoneTypes.SunZone && MaxSuns > 0 && GenerateSuns)                  // sun zone
                    { MaxSuns--; found = false; }                                                                     
                    else                                                                                              
                    {
                        // Fallback to base (0) or mining (1), leaving both budgets untouched.
                        ZoneType = Program.Rand.Next(2);                                                                
                        break;
                    }

                }
            }

            // The probability is computed in integer arithmetic before it becomes a float: base
            // gives 20*0/100 = 0, mining 150*1/100 = 1, planet 3*2/100 = 0, sun 0.
            switch (ZoneType)
            {
                case (int)ZoneTypes.BaseZone:
                    {
                        AsteroidLimit = 20;
                        AsteroidProbability = (AsteroidLimit * ZoneType) / 100;
                    }
                    break;
                case (int)ZoneTypes.MiningZone:                    
                    {                        
                        AsteroidLimit = 150;
                        AsteroidProbability = (AsteroidLimit * ZoneType) / 100;
                    }
                    break;
                case (int)ZoneTypes.PlanetZone:                    
                    {
                        AsteroidLimit = 3;
                        AsteroidProbability = (AsteroidLimit * ZoneType) / 100;
                    }
                    break;
                case (int)ZoneTypes.SunZone:                    
                    {
                        AsteroidLimit = 0;
                        AsteroidProbability = (AsteroidLimit * ZoneType) / 100;
                    }
                    break;
            }

        }
        /// <summary>
        /// Copies the shape from Asteroid.Create into Tiles with its top-left corner at (x, y); an
        /// x or y of 0 or 1 places nothing.
        /// </summary>
        private void CreateAsteroid(ref Block[] allBlocks, int x, int y)
        {
            if (x > 1 && y > 1)
            {                
                Asteroid asteroid = new Asteroid(ref allBlocks);
                Block[,] asteroidTiles = asteroid.Create();
                // A shape that would run past the last column or row is dropped whole, not
                // clipped: with BlockW 50 and an upper bound of 4, x = 46 gives 50 > 49 and
                // nothing is written, while x = 45 fits exactly.
                if (asteroidTiles.GetUpperBound(0) + x > BlockW - 1 || asteroidTiles.GetUpperBound(1) + y > BlockH - 1)
                    return; // sanity check

                for (int i = 0, w = asteroidTiles.GetUpperBound(0); i <= w; i++)
                    for (int j = 0, h = asteroidTiles.GetUpperBound(1); j <= h; j++)
                        Tiles[x + i, y + j] = asteroidTiles[i, j];
            }
            return;
        }
        private void CreateSun(ref Block[] allBlocks, int x, int y)
        {

        }
        private void CreatePlanet(ref Block[] allBlocks, int x, int y)
        {

        }
        /// <summary>
        /// Tiles is rebuilt on every call, discarding earlier content, and the same array is
        /// returned.
        /// </summary>
        public Block[,] Generate(ref Texture2D[] t, ref Block[] b, int offsetX, int offsetY) 
        {
            Tiles = new Block[BlockW, BlockH]; // Generate the texture map

            if (ZoneType == (int)ZoneTypes.SunZone)
                CreateSun(ref b, BlockW / 2, BlockH / 2);
            else if (ZoneType == (int)ZoneTypes.PlanetZone)
                CreatePlanet(ref b, BlockW / 2, BlockH / 2);

            int asteroidCount = 0;
            if (AsteroidLimit != 0)
                for (int i = Border; i <= BlockW - Border; i++)
                {
                    for (int j = Border; j <= BlockH - Border; j++)
                    {
                        if (Tiles[i, j] == null)
                        {
                            // Chance runs from 0 to AsteroidLimit - 1 and succeeds when it is at
                            // most AsteroidProbability: mining succeeds on 0 or 1 (2 in 150), base
                            // and planet only on 0 (1 in 20, 1 in 3).
                            double Chance = Program.Rand.Next(0, AsteroidLimit);
                            if (asteroidCount <= AsteroidLimit && Chance <= AsteroidProbability)
                            {
                                asteroidCount++;
                                CreateAsteroid(ref b, i, j);                                
                                // The rest of this column is skipped, so each column starts at
                                // most one asteroid.
                                break;
                            }
                        }
                    }
                }

            // Every cell still null, whether in the border, skipped or never reached, is assigned
            // the element of b at the slot returned for "n".
            for (int i = 0; i <= BlockW - 1; i++)
                for (int j = 0; j <= BlockH - 1; j++)                
                    if (Tiles[i, j] == null)                     
                        Tiles[i, j] = b[Program.GetTextureSlot("n")];                                                        

            return Tiles;

        }
    }
}
