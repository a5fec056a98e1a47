/*
 * Fills the Tiles map with Block references, either by cutting the map into zones that Zone
 * generates and copying them in, or by reading one character per tile from strings. BlockW and
 * BlockH must be set first. DrawMap draws the tiles in view; when the camera box touches a
 * non-environment tile, it scans outward for the extent of that cluster, copies it into
 * asteroidTiles, highlights it, and can replace it with block "n". lastPlanetX, lastPlanetY and
 * PlanetIndex carry planet spacing across CreateZone calls.
 */
using DorvaBex;
using DorvaBex.Objects;
using DorvaBex.Map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/* GameWorld.Class 
 * Loads/procedurally generates the game world.
 */
namespace GameStateManagement
{
    class GameWorld : GameScreen
    {
        #region Fields
        private enum ZoneTypes { BaseZone, MiningZone, PlanetZone, SunZone }
        private Zone[,] Zones;
        public Block[,] Tiles; // The map will be made of objects, which makes generation interchangeable.

        // Max Possible (Allowed in the screen) Block Size
        public int BlockW, BlockH;

        private int PlanetIndex;  // Needed because of lastPlanetX/Y
        private int lastPlanetX, lastPlanetY; // We dont want planets to spawn beside each other, have to stay along diagonals.
        #endregion

        #region Methods
        /// <summary>
        /// x and y are the zone's top-left tile. A planet is allowed only more than 64 columns past
        /// the last planet and on a different row, and zones with both x and y past the map's
        /// middle get the true flag.
        /// </summary>
        private Zone CreateZone(ref Texture2D[] t, ref Block[] allBlocks, int x, int y, ref int MaxSuns, ref int MaxPlanets, ref Vector2[] PlanetLocations)
        {
            int w, h;
            Zone z;
            bool SpawnPlanet = false;

            if (x > lastPlanetX + 64 && y != lastPlanetY) SpawnPlanet = true;

            w = BlockW / 16;
            h = BlockH / 16;

            if (x > BlockW/2 && y > BlockH/2)
                z = new Zone(w, h, ref MaxSuns, ref MaxPlanets, true, SpawnPlanet);
            else
                z = new Zone(w, h, ref MaxSuns, ref MaxPlanets, false, SpawnPlanet);

            if (z.ZoneType == (int)ZoneTypes.PlanetZone)
            {
                lastPlanetX = x;
                lastPlanetY = y;
                // Records the zone's pixel centre; with BlockW = BlockH = 256 (zones 16 tiles
                // square), the zone at (32,16) gives (640, 384). PlanetIndex is not reset by
                // Generate, so PlanetLocations needs room for every planet zone created.
                PlanetLocations[PlanetIndex] = new Vector2(x * 16 + (16 * w / 2), y * 16 + (16 * h / 2));
                PlanetIndex++;
            }

            // Zone.Generate receives the pixel offset and returns a zone-local array, which the
            // loop below copies to map coordinates.
            Block[,] blocks = z.Generate(ref t, ref allBlocks, x*16, y*16);

            // copy the zone's blocks into the map.
            for (int xi = x; xi <= x + w - 1; xi++)
            {
                for (int yi = y; yi <= y + h - 1; yi++)
                {
                    Tiles[xi, yi] = blocks[xi-x, yi-y];
                }
            }
            return z;
        }

        // This generation works by...
        // Splitting the screen up into a grid of zones.
        // The size of the world/grid....e.g. 32x32 blocks, wide.
        // Each zone is generated and copied into the map.

        public void Generate(ref Texture2D[] t, ref Block[] b, int MaxSuns, int MaxPlanets, ref string[] Planets, ref Vector2[] PlanetLocations)
        {
            // Each zone is BlockW/16 by BlockH/16 tiles, so sizes that are multiples of 16 split
            // into exactly 16 by 16 zones, and sizes of at least 16 keep the zone size non-zero.
            // Zones are made column by column, top to bottom within each column, and the ref
            // counters pass through every zone in that order.
            Tiles = new Block[BlockW, BlockH];

            // Width and Height central points (planets, base, other zones)
            int zoneblockw = BlockW / 16;   // Zone width in tiles
            int zoneblockh = BlockH / 16;   // Zone height in tiles
            
            // calculate the width and height of the split zone structure
            int zsw = BlockW / zoneblockw;  // Zone Structure Width
            int zsh = BlockH / zoneblockh;  // Zone Structure Height

            Zones = new Zone[zsw, zsh];

            int x = 0;
            while (x <= BlockW-1)
            {
                int y = 0;
                while (y <= BlockH-1)
                {
                    // position the zones so they fill up the map.
                    Zones[x / zoneblockw, y / zoneblockh] = CreateZone(ref t, ref b, x, y, ref MaxSuns, ref MaxPlanets, ref PlanetLocations);
                    y += zoneblockh;
                }
                x += zoneblockw;
            }
        }
        #region Load
        public void Load(string[] map, ref Block[] b)
        {
            // map[x][y] is the character for column x and row y, so map needs BlockW strings of at
            // least BlockH characters. Each character minus 'a' is a slot in b (for example 'c'
            // gives slot 2), and tiles share the Block instances held in b.
            Tiles = new Block[BlockW, BlockH];
            for (int x = 0; x <= BlockW-1; x++)
            {
                int y = 0;
                while (y <= BlockH-1)
                {
                    Tiles[x, y] = b[Program.GetTextureSlot(map[x][y].ToString())];
                    y++;
                }
            }
        }
        #endregion
        #region Draw Map
        /// <summary>
        /// CamPos is the screen centre in pixels. With (400,300) on an 800 by 600 screen, the tile
        /// range is 0 to 51 across and 0 to 38 down, then clamped to the map.
        /// </summary>
        public void DrawMap(ref SpriteBatch sb, Vector2 CamPos, int ScreenWidth, int ScreenHeight, ref bool explode, Block highlightTile, ref Block[] allBlocks, ref Block[,] asteroidTiles)
        {
            int lbound_x, lbound_y, ubound_x, ubound_y;

            lbound_x = (int)CamPos.X - ScreenWidth / 2;
            lbound_y = (int)CamPos.Y - ScreenHeight / 2;
            ubound_x = (int)CamPos.X + ScreenWidth / 2;
            ubound_y = (int)CamPos.Y + ScreenHeight / 2;

            lbound_x /= 16;
            lbound_y /= 16;
            ubound_x /= 16;
            ubound_y /= 16;

            ubound_x += 1;
            ubound_y += 1;

            if (lbound_x < 0)
                lbound_x = 0;

            if (lbound_y < 0)
                lbound_y = 0;

            if (ubound_x >= BlockW)
                ubound_x = BlockW - 1;

            if (ubound_y >= BlockH)
                ubound_y = BlockH - 1;

            for (int x = lbound_x; x <= ubound_x; x++)
            {
                for (int y = lbound_y; y <= ubound_y; y++)
                {
                    Rectangle r = new Rectangle(x*16, y*16, 16, 16);
                    // The 32-pixel test box starts at the camera point itself rather than being
                    // centred on it.
                    Rectangle rr = new Rectangle((int)CamPos.X, (int)CamPos.Y, 32, 32);
                    if (Program.IsNotEnvironmentTile(Tiles[x, y].Name) && rr.Intersects(r))
                    {
                        int x1 = x;
                        int x2 = x;
                        int y1 = y;
                        int y2 = y;

                        // Moves index 0 to 1; each scan below also stops at index 0.
                        if (x1 < 1)
                            x1 += 1;

                        if (x2 < 1)
                            x2 += 1;

                        if (y1 < 1)
                            y1 += 1;

                        if (y2 < 1)
                            y2 += 1;

                        // The four scans walk outward while tiles are non-environment, so x1 and
                        // y1 end on the first environment tile before the cluster and x2 and y2 on
                        // the first one after it.
                        while (Program.IsNotEnvironmentTile(Tiles[x1, y].Name))//is a non environment tile...(ie it is a tile we want)
                        {
                            if (x1 == 0 || x1 >= BlockW) break;
                            x1--;  // iterate to next tile...
                        }

                        while (Program.IsNotEnvironmentTile(Tiles[x2, y].Name))
                        {
                            if (x2 == 0 || x2 >= BlockW - 1) break;
                            x2++;  // iterate to next tile...
                        }

                        while (Program.IsNotEnvironmentTile(Tiles[x, y1].Name))
                        {
                            if (y1 == 0 || y1 >= BlockH) break;
                            y1--;  // iterate to next tile...
                        }

                        while (Program.IsNotEnvironmentTile(Tiles[x, y2].Name))
                        {
                            if (y2 == 0 || y2 >= BlockH - 1) break;
                            y2++;  // iterate to next tile...
                        }

                        int width2 = x2 - x1;
                        int height2 = y2 - y1;

                        if (width2 == -1) width2 = 1;

                        if (height2 == -1) height2 = 1;

                        // This assigns the shared Global.blankTiles array, so the writes below go
                        // into that array and the caller sees it.
                        asteroidTiles = Global.blankTiles;

                        // Copies offsets 1 to width2 from x1. A cluster at columns 10 to 12 gives
                        // x1 = 9, x2 = 13 and width2 = 4, so columns 10 to 13 are copied, and only
                        // the non-environment ones are highlighted or exploded.
                        for (int i = width2-1, j = height2-1, k = 1; k <= i+1; k++)
                        {
                            for (int l = 1; l <= j + 1; l++)
                            {
                                asteroidTiles[k-1, l-1] = Tiles[k + x1, l + y1];
                                if (Program.IsNotEnvironmentTile(Tiles[k + x1, l + y1].Name))
                                {
                                    highlightTile.Draw(ref sb, (k + x1) * Tiles[x, y].Graphic.Width, (l + y1) * Tiles[x, y].Graphic.Height, 0, 1.0f);
                                    if (explode)
                                    {
                                        // GetTextureSlot("n") is 'n' minus 'a', which is slot 13.
                                        Tiles[k + x1, l + y1] = allBlocks[Program.GetTextureSlot("n")];
                                    }
                                }
                            }
                        }
                        // explode is cleared by reference after the first cluster is handled, so
                        // one call explodes at most one cluster.
                        explode = false;
                    }
                    
                    Tiles[x, y].Draw(ref sb, x * Tiles[x, y].Graphic.Width, y * Tiles[x, y].Graphic.Height, 0, 1.0f);
                }
            }
        }
        #endregion
        #endregion
    }
}
