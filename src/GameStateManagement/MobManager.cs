/*
 * Builds and runs the non-player mobs of a map, plus the loading screen shown between screens. The
 * MobManager constructor fills Mobs in three index ranges (planets from the Bases folder at the
 * given locations, then environment mobs from Enviro, then enemies from Enemy), assembling each
 * ship block by block from a ShipFile, and keeps MobStartPositions and MobEndPositions parallel to
 * Mobs. Update moves each mob by a behaviour chosen from its ship name, Draw culls mobs against
 * the view and labels non-environment ones, and RemoveMob keeps the three lists aligned.
 * LoadingScreen exits the current screens, waits until it is drawn alone, then adds the screens it
 * was given.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using ProjectMercury;
using System.Collections.Generic;
using DorvaBex;
using DorvaBex.Objects;
using DorvaBex.Parse;

namespace GameStateManagement
{
    /// <summary>
    /// MobsToHandle, not Mobs.Count, bounds every loop here, so it must match the list length; the
    /// constructor and RemoveMob keep the two equal.
    /// </summary>
    class MobManager : GameScreen
    {
        const string cPlanet = "Planet";
        const string cComet = "Comet";
        const string cEnv = "Env";
        int mobCount;
        public int MobsToHandle;
        int PlanetCount;
        /// <summary>
        /// Indexes 0 to PlanetCount - 1 hold planets, the next cometsToHandle hold environment mobs
        /// and the rest hold enemies; MobStartPositions and MobEndPositions use the same indexes.
        /// </summary>
        public List<DorvaBex.AI.Mob> Mobs = new List<DorvaBex.AI.Mob>();
        public List<Vector2> MobStartPositions = new List<Vector2>();
        public List<Vector2> MobEndPositions = new List<Vector2>();
        /// <summary>
        /// Scratch rectangles rewritten through SetRectangle on each use, so nothing carries over
        /// between mobs or frames.
        /// </summary>
        Rectangle wayPoint; Rectangle playerPosition; Rectangle mobPosition; Rectangle bigMobPosition;
        Rectangle viewBounds; Rectangle mobBounds;
        Vector2 stringOffset;
        int startX, startY;
        int mobType;
        /// <summary>
        /// Map size in pixels at 16 per block, used for random waypoints and edge wrapping; BlockW
        /// 100 gives MapWidth 1600.
        /// </summary>
        int MapWidth; int MapHeight;

        /// <summary>
        /// Set by Update when the player's rectangle overlaps any planet, and cleared at the start
        /// of every Update.
        /// </summary>
        public bool OverPlanet = false;
        public MobManager(ref Texture2D[] t, ref TextureData[] picInfo, Vector2[] PlanetLocs, int cometsToHandle, int mobsToHandle, int BlockW, int BlockH)
        {
            MapWidth = BlockW * 16; 
            MapHeight = BlockH * 16;
            // Placeholder mobs are added first so the three loops below can assign by index; their
            // count equals the MobsToHandle total computed next.
            for (int i = 0; i <= mobsToHandle + cometsToHandle + PlanetLocs.Length - 1; i++)
                Mobs.Add(new DorvaBex.AI.Mob());
            MobsToHandle = mobsToHandle+cometsToHandle+PlanetLocs.Length;
            // Planets start at their given locations; every other entry gets (0,0) here and is
            // replaced with a random point in the last loop.
            for (int i = 0; i <= MobsToHandle - 1; i++)
            {
                if (i < PlanetLocs.Length)
                {
                    MobStartPositions.Add(PlanetLocs[i]);
                }
                else
                    MobStartPositions.Add(new Vector2(0,0));
                MobEndPositions.Add(new Vector2(0,0));
            }

            for (int i = 0; i <= PlanetLocs.Length - 1; i++)
            {
                //Get the file list and see how many files there are
            var files = System.IO.Directory.GetFiles("GameData/Mobs/Bases/");
                // GetUpperBound(0) + 1 is the number of files found, the range the random pick is
                // drawn from.
                mobCount = files.GetUpperBound(0) + 1;
                //pick one
                var number = Program.Rand.Next(0, mobCount);
                //create the mob
                Mobs[i] = new DorvaBex.AI.Mob();
                ShipFile LayoutFile = new ShipFile(files[number]);
                LayoutFile.Load();
                // The ship is sized from the layout first, then loaded, and blocks are added
                // afterwards in file order.
                Mobs[i].MyShip.SetSize(LayoutFile.width,LayoutFile.height);
                Mobs[i].MyShip.Load();
                Mobs[i].MyShip.Value = LayoutFile.value;
                string curBlock;
                // Each layout character names one block. GetTextureSlot turns it into a slot that
                // indexes both t and picInfo, so the two arrays must be parallel. The empty string
                // from NextBlock ends the loop.
                while ((curBlock = LayoutFile.NextBlock()) != "")
                {
                    Block newBlock = new Block();
                    newBlock.Graphic = t[Program.GetTextureSlot(curBlock)];
                    newBlock.Name = picInfo[Program.GetTextureSlot(curBlock)].Name;
                    newBlock.Description = picInfo[Program.GetTextureSlot(curBlock)].Desc;
                    newBlock.Stackable = picInfo[Program.GetTextureSlot(curBlock)].Stackable;
                    newBlock.SetStrength(picInfo[Program.GetTextureSlot(curBlock)].Strength);
                    newBlock.Weight = picInfo[Program.GetTextureSlot(curBlock)].Weight;
                    newBlock.Frequency = picInfo[Program.GetTextureSlot(curBlock)].Freq;
                    // MaxStructure sums block strengths here, but it is replaced with Structure
                    // after the loop.
                    Mobs[i].MyShip.MaxStructure += newBlock.Strength;
                    Mobs[i].MyShip.LoadBlock(newBlock);
                    // Each block lowers TopSpeed by 0.1, so a 20-block layout ends 2.0 below its
                    // starting speed.
                    Mobs[i].MyShip.TopSpeed -= 0.1f;
                }
                
                Vector2 posOnMap = PlanetLocs[i];
                // Centres the planet on its location using integer division: a 5x3 layout shifts
                // by (5/2*16, 3/2*16) = (32, 16) pixels.
                posOnMap -= new Vector2((Mobs[i].MyShip.Width / 2) * 16, (Mobs[i].MyShip.Height / 2) * 16);
                Mobs[i].MyShip.SetPos(posOnMap);
                Mobs[i].MyShip.MaxStructure = Mobs[i].MyShip.Structure;
                Mobs[i].MyShip.Acceleration = 0.0f;
                // The name cPlanet sends this mob to the spinning branch of Update, and faction
                // cEnv keeps Draw from labelling it.
                Mobs[i].MyShip.Name = cPlanet;
                Mobs[i].MyShip.Faction = cEnv;
            }
            PlanetCount = PlanetLocs.Length;
            // Environment mobs take the indexes directly after the planets.
            for (int i = PlanetCount; i <= PlanetCount + cometsToHandle - 1; i++)
            {
                //Get the file list and see how many files there are
                var files = System.IO.Directory.GetFiles("GameData/Mobs/Enviro/");
                mobCount = files.GetUpperBound(0) + 1;
                //pick one
                var number = Program.Rand.Next(0, mobCount);
                //create the mob
                Mobs[i] = new DorvaBex.AI.Mob();
                ShipFile LayoutFile = new ShipFile(files[number]);
                LayoutFile.Load();
                Mobs[i].MyShip.SetSize(LayoutFile.width, LayoutFile.height);
                Mobs[i].MyShip.Load();
                Mobs[i].MyShip.Value = LayoutFile.value;
                string curBlock;
                while ((curBlock = LayoutFile.NextBlock()) != "")
                {
                    Block newBlock = new Block();
                    newBlock.Graphic = t[Program.GetTextureSlot(curBlock)];
                    newBlock.Name = picInfo[Program.GetTextureSlot(curBlock)].Name;
                    newBlock.Description = picInfo[Program.GetTextureSlot(curBlock)].Desc;
                    newBlock.Stackable = picInfo[Program.GetTextureSlot(curBlock)].Stackable;
                    newBlock.SetStrength(picInfo[Program.GetTextureSlot(curBlock)].Strength);
                    newBlock.Weight = picInfo[Program.GetTextureSlot(curBlock)].Weight;
                    newBlock.Frequency = picInfo[Program.GetTextureSlot(curBlock)].Freq;
                    Mobs[i].MyShip.MaxStructure += newBlock.Strength;
                    Mobs[i].MyShip.LoadBlock(newBlock);
                    Mobs[i].MyShip.TopSpeed -= 0.1f;
                }

                Mobs[i].MyShip.SetPos(Vector2.Zero);
                Mobs[i].MyShip.MaxStructure = Mobs[i].MyShip.Structure;
                Mobs[i].MyShip.Acceleration = 1.0f;
                // A fixed number of leading characters is cut from the returned path, and the rest
                // is split on spaces and dots; a remainder "Rock Comet01.txt" gives faction "Rock"
                // and name "Comet01". A name with no space or dot leaves data with one element,
                // and data[1] then throws.
                string[] data = files[number].Substring(24).Split(new char[]{' ','.'});
                Mobs[i].MyShip.Faction = data[0];
                // Update treats this mob as a drifting comet only if the name starts with cComet;
                // any other name gets the waypoint behaviour used for enemies.
                Mobs[i].MyShip.Name = data[1];
            }
            for (int i = PlanetCount + cometsToHandle; i <= MobsToHandle - 1; i++)
            {
                    //Get the file list and see how many files there are
                var files = System.IO.Directory.GetFiles("GameData/Mobs/Enemy/");
                mobCount = files.GetUpperBound(0) + 1;
                //pick one
                var number = Program.Rand.Next(0, mobCount);
                //create the mob
                Mobs[i] = new DorvaBex.AI.Mob();
                ShipFile LayoutFile = new ShipFile(files[number]);
                LayoutFile.Load();
                Mobs[i].MyShip.SetSize(LayoutFile.width, LayoutFile.height);
                Mobs[i].MyShip.Load();
                Mobs[i].MyShip.Value = LayoutFile.value;
                string curBlock;
                while ((curBlock = LayoutFile.NextBlock()) != "")
                {
                    Block newBlock = new Block();
                    newBlock.Graphic = t[Program.GetTextureSlot(curBlock)];
                    newBlock.Name = picInfo[Program.GetTextureSlot(curBlock)].Name;
                    newBlock.Description = picInfo[Program.GetTextureSlot(curBlock)].Desc;
                    newBlock.Stackable = picInfo[Program.GetTextureSlot(curBlock)].Stackable;
                    newBlock.SetStrength(picInfo[Program.GetTextureSlot(curBlock)].Strength);
                    newBlock.Weight = picInfo[Program.GetTextureSlot(curBlock)].Weight;
                    newBlock.Frequency = picInfo[Program.GetTextureSlot(curBlock)].Freq;
                    Mobs[i].MyShip.LoadBlock(newBlock);
                    Mobs[i].MyShip.TopSpeed -= 0.1f;
                }

                Mobs[i].MyShip.SetPos(Vector2.Zero);
                Mobs[i].MyShip.MaxStructure = Mobs[i].MyShip.Structure;
                Mobs[i].MyShip.Acceleration = 1.0f;
                // The same split as in the environment loop, with a shorter prefix cut.
                // ConcatName, the label Draw shows, joins faction and name with a space.
                string[] data = files[number].Substring(23).Split(new char[] { ' ', '.' });
                Mobs[i].MyShip.Faction = data[0];
                Mobs[i].MyShip.Name = data[1];
                Mobs[i].MyShip.ConcatName = data[0] + " " + data[1];
            }
            // Every non-planet mob gets a random start and target inside the map and is turned to
            // face the target; planets keep the positions set above.
            for (int i = PlanetCount; i <= MobsToHandle - 1; i++)
            {
                MobStartPositions[i] = new Vector2(Program.Rand.Next(0, BlockW * 16), Program.Rand.Next(0, BlockH * 16));
                Mobs[i].MyShip.SetPos(MobStartPositions[i]);
                MobEndPositions[i] = new Vector2(Program.Rand.Next(0, BlockW * 16), Program.Rand.Next(0, BlockH * 16));
                // GetDegreeToTarget returns degrees, which are converted back to radians for
                // Rotate.
                Mobs[i].MyShip.Rotate(MathHelper.ToRadians(GetDegreeToTarget(Mobs[i].MyShip.Pos, MobEndPositions[i])));
            }
            GC.Collect();
        }

        public void Draw(ref SpriteBatch sb, Vector2 playerPos, ref SpriteFont uiFont, ParticleEffect trailEffect, int ScreenWidth, int ScreenHeight)
        {
            // The view rectangle starts half a screen up and left of the player, but its size is
            // always 1280x720, whatever ScreenWidth and ScreenHeight are.
            startX = (int)playerPos.X - ScreenWidth / 2;
            startY = (int)playerPos.Y - ScreenHeight / 2;
            SetRectangle(ref viewBounds, startX, startY, 1280, 720);
            for (int i = 0; i <= MobsToHandle - 1; i++)
            {
                // Each mob is tested as a 750x750 box starting at its position, regardless of its
                // layout size.
                SetRectangle(ref mobBounds, (int)Mobs[i].MyShip.Pos.X, (int)Mobs[i].MyShip.Pos.Y, 750, 750);
                if (mobBounds.Intersects(viewBounds))
                {
                    Mobs[i].MyShip.Draw(ref sb, new Vector2(-1,-1));
                    if (Mobs[i].MyShip.Faction != cEnv)
                    {
                        // The label sits below the ship. For a 4x6 grid (upper bounds 3 and 5) the
                        // offset is (3 + 2 + 5/2) * 16 = 112 pixels; from an upper bound of 6 the
                        // extra 2 is dropped, so a 10x10 grid gives (9 + 4) * 16 = 208.
                        if (Mobs[i].MyShip.Grid.GetUpperBound(0) < 6)
                            stringOffset = new Vector2(-25, (Mobs[i].MyShip.Grid.GetUpperBound(0) + 2 + (Mobs[i].MyShip.Grid.GetUpperBound(1) / 2)) * 16);
                        else
                            stringOffset = new Vector2(-25, (Mobs[i].MyShip.Grid.GetUpperBound(0) + (Mobs[i].MyShip.Grid.GetUpperBound(1) / 2)) * 16);

                        sb.DrawString(uiFont, Mobs[i].MyShip.ConcatName, Mobs[i].MyShip.Pos + stringOffset, Color.White);
                    }
                }
            }
        }

        public void RemoveMob(int index)
        {
            // The three lists shift together, so index i still means the same mob in each. Any
            // index above the removed one now refers to a different mob, so a stored attackingMob
            // value can go stale.
            Mobs.RemoveAt(index);
            MobStartPositions.RemoveAt(index);
            MobEndPositions.RemoveAt(index);
            MobsToHandle--;
        }
        public float GetDegreeToTarget(Vector2 ship1, Vector2 target)
        {
            // Atan2 gives the screen-space angle, with 0 pointing right; adding 90 degrees moves 0
            // to straight up (negative Y). A target directly right gives 90 and one directly above
            // gives 0, which matches the Rotation - PiOver2 that Update uses to turn a rotation
            // back into a direction.
            float angle = (float)Math.Atan2(target.Y - ship1.Y, target.X - ship1.X);

            float angleInDegrees = (angle * (float)(180 / Math.PI)) + 90;
            return angleInDegrees;
        }
        /// <summary>
        /// Wraps a position to the opposite side: X above MapWidth becomes 1 and X below 1 becomes
        /// MapWidth, and Y works the same way. The checks run in sequence, but a value just set to
        /// 1 or to the map size never trips the opposite test.
        /// </summary>
        private void CheckEdgeOfMap(Entity p)
        {
            Vector2 tempPos = p.Pos;
            if (tempPos.X > MapWidth)
            {
                //move ship back to edge of map
                tempPos.X = 1;
            }
            if (tempPos.X < 1)
            {
                tempPos.X = MapWidth;
            }
            if (tempPos.Y > MapHeight)
            {
                //move ship back to edge of map
                tempPos.Y = 1;
            }
            if (tempPos.Y < 1)
            {
                tempPos.Y = MapHeight;
            }
            p.Pos = tempPos;
        }
        void SetRectangle(ref Rectangle rectangle, int xpos, int ypos, int width, int height)
        {
            rectangle.X = xpos;
            rectangle.Y = ypos;
            rectangle.Width = width;
            rectangle.Height = height;
        }
        public void Update(DorvaBex.Objects.Entity player, ref int attackingMob)
        {
            OverPlanet = false;
            for (int i = 0; i <= MobsToHandle - 1; i++)
            {
                // Behaviour comes from the ship name: exactly cPlanet is type 3, a name starting
                // with cComet is type 2, and anything else, environment or enemy, is type 1.
                mobType = 1;
                if (Mobs[i].MyShip.Name == cPlanet)
                { mobType = 3; }
                else if (Mobs[i].MyShip.Name.StartsWith(cComet))
                { mobType = 2; }
                if (mobType == 1)
                {
                    
                    // Velocity is rebuilt every frame from Rotation, so only the heading set at a
                    // waypoint steers the mob; its speed is TopSpeed * Acceleration pixels per
                    // frame.
                    Mobs[i].MyShip.Velocity = Vector2.Zero;
                    Mobs[i].MyShip.Velocity.X = (float)Math.Cos(Mobs[i].MyShip.Rotation - MathHelper.PiOver2);
                    Mobs[i].MyShip.Velocity.Y = (float)Math.Sin(Mobs[i].MyShip.Rotation - MathHelper.PiOver2);
                    Mobs[i].MyShip.Velocity *= Mobs[i].MyShip.TopSpeed * Mobs[i].MyShip.Acceleration;
                    Mobs[i].MyShip.Pos += Mobs[i].MyShip.Velocity;

                    // The waypoint box is 48x48 and reaches from 16 pixels before the target to 32
                    // past it. The mob is a 1x1 point, and bigMobPosition grows that point 100
                    // pixels right and down for the attack check.
                    SetRectangle(ref wayPoint, (int)MobEndPositions[i].X - 16, (int)MobEndPositions[i].Y - 16, 48, 48);
                    SetRectangle(ref playerPosition, (int)player.Pos.X, (int)player.Pos.Y, 50, 50);
                    SetRectangle(ref mobPosition, (int)Mobs[i].MyShip.Pos.X, (int)Mobs[i].MyShip.Pos.Y, 1, 1);
                    bigMobPosition = mobPosition;
                    bigMobPosition.Width += 100;
                    bigMobPosition.Height += 100;
                    // Reaching the waypoint takes precedence, so attackingMob is set only on
                    // frames where no new waypoint is chosen; it stays untouched when no mob is
                    // close, and the last matching index wins. Rotation and grid are reset before
                    // Rotate so the new heading starts from the unrotated layout.
                    if (mobPosition.Intersects(wayPoint))
                    {
                        MobStartPositions[i] = Mobs[i].MyShip.Pos;
                        MobEndPositions[i] = new Vector2(Program.Rand.Next(0, MapWidth),Program.Rand.Next(0,MapHeight));
                        Mobs[i].MyShip.Rotation = 0;
                        Mobs[i].MyShip.RestoreOriginalGridPositions();
                        Mobs[i].MyShip.Rotate(MathHelper.ToRadians(GetDegreeToTarget(Mobs[i].MyShip.Pos, MobEndPositions[i])));
                    }
                    else if (bigMobPosition.Intersects(playerPosition))
                        attackingMob = i;
                }
                else if (mobType == 2)
                {
                    // A comet's velocity is set once from its heading and then kept, so the 0.1
                    // spin each frame turns the ship but not its path.
                    if (Mobs[i].MyShip.Velocity == Vector2.Zero)
                    {
                        Mobs[i].MyShip.Velocity = new Vector2((float)Math.Cos(Mobs[i].MyShip.Rotation - MathHelper.PiOver2),
                                                          (float)Math.Sin(Mobs[i].MyShip.Rotation - MathHelper.PiOver2)) * (Mobs[i].MyShip.TopSpeed 
                                                          * Mobs[i].MyShip.Acceleration);
                    }
                    Mobs[i].MyShip.Pos += Mobs[i].MyShip.Velocity;
                    Mobs[i].MyShip.Rotate(0.1f);
                    // Only comets are wrapped at the map edge; type 1 mobs are not.
                    CheckEdgeOfMap(Mobs[i].MyShip);
                }
                else if (mobType == 3)
                {
                    Mobs[i].MyShip.Rotate(0.005f);
                    SetRectangle(ref playerPosition, (int)player.Pos.X, (int)player.Pos.Y, 50, 50);
                    // The planet's hit area is its full layout: Width and Height in blocks of 16
                    // pixels.
                    SetRectangle(ref mobPosition, (int)Mobs[i].MyShip.Pos.X, (int)Mobs[i].MyShip.Pos.Y, Mobs[i].MyShip.Width * 16, Mobs[i].MyShip.Height * 16);
                    if (mobPosition.Intersects(playerPosition))
                        OverPlanet = true; 
                }
            }
        }
    }

    class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        /// <summary>
        /// Set in Draw and read in the next Update, so the load happens one frame after this screen
        /// has been drawn alone.
        /// </summary>
        bool otherScreensAreGone;
        GameScreen[] screensToLoad;
        Texture2D backgroundTexture;
        SpriteFont font;

        /// <summary>
        /// Shows the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer, Texture2D bg,
                                params GameScreen[] screensToLoad)
        {
            // Every existing screen is asked to exit before the loading screen is added, so the
            // loading screen is left alone once their transitions finish.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad, bg);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        #region Initialization


        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, 
                              GameScreen[] screensToLoad, Texture2D bg)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            this.backgroundTexture = bg;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        #endregion

        #region Update and Draw

        public float rot;
        float scaleinc = 0.0005f;
        /// <summary>
        /// scale swings between about 1.5 and 2 by 0.0005 per update; from 1.75 it takes 500
        /// updates to reach 2, then 1000 to fall back to 1.5.
        /// </summary>
        float scale = 1.75f;
        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            rot += 0.007F;
            if (scale <= 1.5f)
                scaleinc = 0.0005f;
            else if (scale >= 2)
                scaleinc = -0.0005f;
            scale += scaleinc;
            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // The screen removes itself before adding the new screens, and null entries in
                // screensToLoad are skipped.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game's timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // The background spins about its own centre at the fixed point (640,360) and fades in
            // with TransitionAlpha in each colour channel.
            ScreenManager.SpriteBatch.Draw(backgroundTexture, new Vector2(640,360), null, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), rot, new Vector2(backgroundTexture.Width / 2, backgroundTexture.Height / 2), scale, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.End();
            
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            if ((ScreenState == GameStateManagement.ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }
            
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            font = ScreenManager.Font;

            // Center the text in the viewport.
            string message = "l o a d i n g ...";

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            Color color = Color.White * TransitionAlpha;

            // Draw the text.
            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }


        #endregion
    }
}
