using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using DorvaBex.Objects;

namespace GameStateManagement
{
    /// <summary>
    /// State shared by every screen: music and sound loaded once by Core, HUD positions and
    /// strings, and the storage device with the names of the files kept on it.
    /// </summary>
    static class Global
    {
        public static Song MenuTheme, PauseTheme, PlanetTheme, Flight1, Flight2, Flight3;
        public static SoundEffect sfxBurn, sfxAlarm, sfxLanding;
        public static List<SoundEffect> sfxRadio = new List<SoundEffect>();
        public static List<Vector2> UIPositions = new List<Vector2>();
        public static List<string> strings = new List<string>();

        public static EasyStorage.SaveDevice SaveDevice;
        public const string containerName = "DorvaBex";
        public const string fileName_Game = "game.sav";
        public const string fileName_HighScore = "highscores.sav";

        /// <summary>
        /// Saving and loading in trial mode are refused unless this is set; it never is.
        /// </summary>
        public const bool WINDOWSFLAG = false;
        public const int SCREENWIDTH = 1280;

        /// <summary>
        /// GameWorld.DrawMap copies the asteroid in view into this grid; it matches the size of
        /// GameplayScreen's asteroidTiles. It comes back empty each time, so no cell of an earlier
        /// asteroid, or of an earlier game, is left in it.
        /// </summary>
        public static Block[,] blankTiles
        {
            get { Array.Clear(tiles, 0, tiles.Length); return tiles; }
        }
        static Block[,] tiles = new Block[128, 128];
    }
}
