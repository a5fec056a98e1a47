/*
 * Market data for one planet: a name, seven element prices and seven stock counts. The constructor
 * rolls counts and prices from the shared Program.Rand, and IncreaseCounts and DecreaseCounts
 * randomly restock or deplete each slot.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace DorvaBex.Parse
{
    class PlanetPrices
    {
        #region Fields
        private string PlanetName;
        private int[] ElementPrices = new int[7];
        private int[] ElementCounts = new int[7];
        #endregion

        #region Properties
        public int[] PlanetElementPrices
        {
            set { ElementPrices = value; }
            get { return ElementPrices; }
        }

        public int[] PlanetElementCounts
        {
            set { ElementCounts = value; }
            get { return ElementCounts; }
        }

        public string Name
        {
            set { PlanetName = value; }
            get { return PlanetName; }
        }
        #endregion

        #region Methods
        public PlanetPrices()
        {
            // Random.Next excludes its upper bound, so each count starts between 12 and 99.
            for (int i = 0; i <= ElementCounts.Length-1; i++)
                ElementCounts[i] = Program.Rand.Next(12, 100);

            RandomizePrices();
        }

        /// <summary>
        /// Slots 0 to 2 cost 50 to 249, slots 3 and 4 cost 200 to 499, and slots 5 and 6 cost 800
        /// to 1399; slot 2 is caught by the first branch.
        /// </summary>
        public void RandomizePrices()
        {
            for (int i = 0; i <= ElementPrices.Length-1; i++)
                if (i <= 2)
                    ElementPrices[i] = Program.Rand.Next(50, 250);
                else if (i >= 2 && i <= 4)
                    ElementPrices[i] = Program.Rand.Next(200, 500);
                else
                    ElementPrices[i] = Program.Rand.Next(800, 1400);
        }

        public void IncreaseCounts()
        {
            for (int i = 0; i <= ElementCounts.Length - 1; i++)
            {
                // Give a 2 in 3 chance to increase.
                int ch = Program.Rand.Next(1, 4);
                // Next(1, 4) yields 1, 2 or 3, and values 1 and 2 add 8 to 29 units.
                if (ch < 3)
                    ElementCounts[i] += Program.Rand.Next(8, 30);
            }
        }

        public void DecreaseCounts()
        {
            for (int i = 0; i <= ElementCounts.Length - 1; i++)
            {
                // Give a 2 in 3 chance to decrease.
                int ch = Program.Rand.Next(1, 4);
                // Only counts above 30 shrink, by at most 29, so a single step leaves at least 2.
                if (ch <= 2)
                    if (ElementCounts[i] > 30)
                        ElementCounts[i] -= Program.Rand.Next(8, 30);
            }
        }
        #endregion
    }
}
