/*
 * Builds a randomly sized grid of blocks for an asteroid, filling each cell by rolling against
 * each block's spawn frequency with the slot "r" block as fallback; Create returns that grid and
 * Remove resets every cell to the slot "n" block.
 */
namespace DorvaBex.Objects
{
    class Asteroid
    {
        #region Enums
        private enum Size
        {
            Small,
            Medium,
            Large
        }
        #endregion
        #region Fields
        private Block[,] Tiles;
        public int Width;
        public int Height;
        /// <summary>
        /// Indexed by the size roll; Random.Next excludes the max, so sides span 1–2, 3–4 or 5–9,
        /// and the inclusive loops below make Width and Height one larger.
        /// </summary>
        private static int[] MinSizeDim = new int[] { 1, 3, 5 };
        private static int[] MaxSizeDim = new int[] { 3, 5, 10 };
        #endregion
        #region Constructors
        public Asteroid(ref Block[] allBlocks)
        {
            int sizeX, sizeY;
            int randSize = Program.Rand.Next(0, 3);

            sizeX = Program.Rand.Next(MinSizeDim[randSize], MaxSizeDim[randSize]);
            sizeY = Program.Rand.Next(MinSizeDim[randSize], MaxSizeDim[randSize]);

            Width = sizeX + 1;
            Height = sizeY + 1;
            Tiles = new Block[Width, Height];

            for (int x = 0; x <= sizeX; x++)
            {
                for (int y = 0; y <= sizeY; y++)
                {
                    foreach (Block b in allBlocks)
                    {
                        if (b.Frequency != 0.0f)
                        {
                            int oreChance = Program.Rand.Next(0, 100);
                            // A frequency of 5 passes on rolls 0–5, six in 100; a miss writes the
                            // "r" block and tries the next block, and with no nonzero frequency
                            // the cell stays null.
                            if (oreChance >= 0 && oreChance <= b.Frequency)
                            {
                                Tiles[x, y] = b;
                                break;
                            }
                            else
                                Tiles[x, y] = allBlocks[Program.GetTextureSlot("r")];
                        }
                    }
                }
            }
        }

        public void Remove(ref Block[] allBlocks)
        {
            for (int x = 0; x <= Width - 1; x++)
            {
                for (int y = 0; y <= Height - 1; y++)
                {
                    Tiles[x, y] = allBlocks[Program.GetTextureSlot("n")];
                }
            }
        }
        public Block[,] Create()
        {
            return Tiles;
        }
        #endregion
    }
}
