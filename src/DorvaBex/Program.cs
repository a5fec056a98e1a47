// DorvaBex
// Creates a procedurally generated 2d sidescroller
// containing trading and mining elements
#region Using Statements
using System;
#endregion

namespace DorvaBex
{
#if WINDOWS || XBOX

    static class Program
    {
        public static Random
            Rand = new Random();

        public static string
            Name = "a c  i   d /// d r i f t :: s o l a r";

        public static bool
            drawMessage = false;

        public static string
            message = string.Empty;

        private const int 
            ASCII = 97;

        private const string
                SpaceTile = "SpaceTile",
                MarsTile = "MarsTile",
                JupiterTile = "JupiterTile",
                SunTile = "SunTile";
        static void Main(string[] args)
        {
            using (Core game = new Core())
            {
                game.Run();
            }
        }

        public static int GetTextureSlot(string mn)
        {
            return mn[0] - ASCII;
        }

        public static char GetTextureName(int slot)
        {
            return (char)(ASCII + slot);
        }

        public static bool IsNotEnvironmentTile(string name)
        {
            if (name != SpaceTile && name != MarsTile && name != JupiterTile && name != SunTile)
                return true;
            else
                return false;
        }

        public static bool IsPlanetTile(string name)
        {
            if (name == MarsTile)
                return true;
            else if (name == JupiterTile)
                return true;
            else
                return false;
        }
    }

#endif
}
