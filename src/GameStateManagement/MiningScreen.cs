/*
 * Runs the asteroid-mining minigame. The tile grid is copied in, then a laser band sweeps across
 * it column group by column group, waiting one second on each band and asking for one randomly
 * chosen face button. Update drives the sweep through StartWatch, TickPosition and SkipSpaceTiles,
 * and HandleInput marks the current band as mined (1) or missed (-1) in hitBlock. Draw renders the
 * centred grid, the band and the button prompt over a scrolling background. When the sweep passes
 * the last column, Update adds the mined blocks to the player's cargo, shows a summary popup and
 * exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;

namespace GameStateManagement
{
    class MiningScreen : GameScreen
    {
        ContentManager content;

        SpriteFont mineDebugFont;

        float pauseAlpha;

        DorvaBex.Objects.Block[,] asteroid;
        DorvaBex.Objects.Block mineHighlightBlock;
        DorvaBex.Objects.Block mineHighlightBlockRed;

        System.Diagnostics.Stopwatch watch = new Stopwatch();
        /// <summary>
        /// Counted as lengths in the constructor, then decremented, so from then on they hold the
        /// last valid index of asteroid and hitBlock.
        /// </summary>
        int asteroidXUb;
        int asteroidYUb;
        /// <summary>
        /// nextBlock asks Update to start the timer and move to the next band; firstBlock keeps a
        /// solid block at column 0 from being stepped past when the sweep starts.
        /// </summary>
        bool nextBlock = true;
        bool firstBlock = true;
        bool finished = false;
        Vector2 centerScreen;

        int totalBlocksHit = 0;
        /// <summary>
        /// Per-block state: 0 untouched, 1 mined by a correct press, -1 missed through a wrong key
        /// or the one-second timeout.
        /// </summary>
        int[,] hitBlock;

        /// <summary>
        /// Each holds a value from 0 to 3; REGBtn selects the required button (0 A, 1 B, 2 X, 3 Y)
        /// and the BTNS texture drawn as the prompt.
        /// </summary>
        int DPADBtn;
        int REGBtn;

        Texture2D[] BTNS;

        /// <summary>
        /// Sweep cursor: bx is the first column of the laser band and by the first solid row in it.
        /// The band spans laserWidth columns from bx and every row from by down.
        /// </summary>
        int bx = 0;
        int by = 0;
        /// <summary>
        /// Seconds allowed per band, set to 1 each time a band starts.
        /// </summary>
        double maxBlockTime;
        int laserWidth = 0;

        Texture2D scrollertex;
        /// <summary>
        /// Parallel lists: the same background texture twice, drawn at two vertical offsets.
        /// </summary>
        List<Texture2D> scroller = new List<Texture2D>();
        List<Vector2> scrollv = new List<Vector2>();
        Song music;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MiningScreen(DorvaBex.Objects.Entity s, ref DorvaBex.Objects.Block[,] asteroidTiles, DorvaBex.Objects.Block highlightBlock, DorvaBex.Objects.Block highlightBlockRed, 
            SpriteFont debugFont, Texture2D[] Btns, ref bool explode)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Counts columns along the first dimension until a column whose row 0 is null, and
            // counts rows from the non-null tiles of column 0 only. For a 10 by 8 block of tiles
            // inside a larger array, asteroidXUb ends at 10 and asteroidYUb at 8.
            for (int i = 0; i <= asteroidTiles.GetUpperBound(0); i++)
            { if (asteroidTiles[i, 0] == null) { break; }
                for (int j = 0; j <= asteroidTiles.GetUpperBound(1); j++)
                { if (i == 0 && asteroidTiles[i, j] != null) { asteroidYUb++; } } asteroidXUb++; }
            // Copies only the counted region, so later loops never reach the null padding.
            // hitBlock gets the same shape with every entry 0.
            asteroid = new DorvaBex.Objects.Block[asteroidXUb, asteroidYUb];
            for (int i = 0; i <= asteroidXUb - 1; i++)
                for (int j = 0; j <= asteroidYUb - 1; j++)
                    asteroid[i, j] = asteroidTiles[i, j];
            hitBlock = new int[asteroidXUb, asteroidYUb];
            // In the 10 by 8 example these become 9 and 7.
            asteroidXUb--;
            asteroidYUb--;

            mineHighlightBlock = highlightBlock;
            mineHighlightBlockRed = highlightBlockRed;
            mineDebugFont = debugFont;
            BTNS = Btns;
            // explode is passed by ref, so the caller sees true as soon as the screen is
            // constructed.
            explode = true;
            // Starting offsets of the two background copies; Update moves both of them.
            scrollv.Add(new Vector2(0, -3376));
            scrollv.Add(new Vector2(0, -1328));
        
          

        }

        public override void LoadContent()
        {
            try
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                // Either background is picked with equal chance, and the same texture is added
                // once for each entry in scrollv.
                if (DorvaBex.Program.Rand.NextDouble() < 0.5)
                    scrollertex = content.Load<Texture2D>("Background/Mining/mining1");
                else
                    scrollertex = content.Load<Texture2D>("Background/Mining/mining2");// Setup scrolling background 
                scroller.Add(scrollertex);
                scroller.Add(scrollertex);

                // The mining track loops until Update stops it at the end of the round.
                music = content.Load<Song>("Audio/Music/Mining");
                MediaPlayer.Play(music);
                MediaPlayer.IsRepeating = true;

                // The laser width is read once here and sets how many columns each band covers. If
                // anything in this block throws, the screen exits.
                laserWidth = ScreenManager.Player.LaserWidth;
                // ResetElapsedTime after the collection and the half-second sleep keeps the game
                // loop from counting that pause as elapsed game time.
                GC.Collect();
                Thread.Sleep(500);
                ScreenManager.Game.ResetElapsedTime();
            }
            catch (Exception)
            {
                ExitScreen();
            }
          
        }

        public override void UnloadContent()
        {
            // Releases everything loaded through this screen's own ContentManager.
            content.Unload();
        }

        private void StartWatch()
        {
            // Clearing nextBlock makes Update wait on this timer until it runs out.
            watch = Stopwatch.StartNew();
            nextBlock = false;
        }

        private double CheckWatch()
        {
            return watch.Elapsed.TotalSeconds;
        }

        private void SkipSpaceTiles()
        {
            try
            {
                // Moves down the column, and to the next column after the last row, until a
                // non-space tile is found. Running off the grid throws, and the catch ends the
                // round with what was mined.
                while (asteroid[bx, by].Name == "SpaceTile")
                {
                    // Skipping a space tile clears firstBlock, so the next TickPosition steps bx
                    // on instead of staying in this column.
                    if (firstBlock)
                    {
                        firstBlock = false;
                    }
                    // At the bottom row the search jumps laserWidth columns right and restarts at
                    // row 0; with width 2 it goes from (0, last row) to (2, 0).
                    if (by == asteroidYUb)
                    {
                        bx += laserWidth;
                        by = 0;
                    }
                    else by++;
                }
            }
            catch (System.Exception)
            {
                finished = true;
                ExitScreen();
            }
           
        }

        private void TickPosition()
        {
            // Called at the start of each band. If the cursor sits on space, the only step is a
            // search for the next solid tile; otherwise the cursor moves on to the next band.
            if (asteroid[bx, by].Name == "SpaceTile")
            {
                SkipSpaceTiles();
            }
            else
            {
                // On the first solid band the cursor stays at column 0; each later call steps bx
                // by laserWidth.
                if (firstBlock)
                {
                    firstBlock = false;
                }
                else
                {
                    bx += laserWidth;
                }
                by = 0;
                // Random.Next(0, 4) returns 0 to 3, one value per button, and both values are
                // drawn anew for every band.
                DPADBtn = DorvaBex.Program.Rand.Next(0, 4);
                REGBtn = DorvaBex.Program.Rand.Next(0, 4);
                // Moving past the last index ends the round.
                if (bx <= asteroidXUb)
                {
                    SkipSpaceTiles();
                }
                else finished = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the popup or pause screen from
            // transitioning this screen off. The real cover state only drives pauseAlpha, which
            // steps by 1/32 per update and so takes 32 updates to fade fully in or out.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Update Game as long as the screen is active (aka. if the popup is not in focus).
            if (IsActive)
            {
                // A band starts with the timer, then the cursor move. If the move went past the
                // last column, the timer is stopped and the finished flag set during the move ends
                // the round further down.
                if (nextBlock)
                {
                    StartWatch();
                    TickPosition();
                    if (bx > asteroidXUb)
                    {
                        watch.Stop();
                    }
                    maxBlockTime = 1;
                }
                else
                {
                    // When a band's second runs out, the next band is requested. If the band is
                    // still untouched, every solid tile in it is marked -1.
                    if (CheckWatch() > maxBlockTime)
                    {
                        nextBlock = true;
                            // Clamping to one past asteroidXUb with i < laserMax keeps the last
                            // column in the timeout marking.
                            int laserMax = bx + laserWidth;
                            if (laserMax > asteroidXUb) laserMax = asteroidXUb + 1;
                            if (hitBlock[bx, by] == 0)
                                for (int i = bx; i < laserMax; i++)
                                    for (int j = by; j <= asteroidYUb; j++)
                                        if (asteroid[i, j].Name != "SpaceTile")
                                        {
                                            hitBlock[i, j] = -1;
                                        }
                    }
                }
                // Scroll the background
                for (int b = 0; b < scrollv.Count; b++)
                {
                    // Each copy moves 4 pixels down per update and jumps back to the starting
                    // offset once it reaches y 719.
                    scrollv[b] += new Vector2(0, 4);
                    if (scrollv[b].Y >= 719f)
                    {
                        scrollv[b] = new Vector2(0, -3376);
                    }
                }

                if (finished)
                {
                    // Snapshots the seven element counts, so the popup can list only what this
                    // round added.
                    int[] tempEl = new int[7];
                    ScreenManager.Player.Elements.CopyTo(tempEl, 0);

                    for (int i = 0; i <= asteroidXUb; i++)
                        for (int j = 0; j <= asteroidYUb; j++)
                            if (hitBlock[i, j] == 1 && ScreenManager.Player.IsCargoSpaceAvailable())
                            {
                                ScreenManager.Player.Elements[ScreenManager.Player.GetElement(asteroid[i, j].Name)]++;
                            }
                    // Cleared at once, so the payout and the popup run a single time.
                    finished = false;

                    MediaPlayer.Stop();
                    MediaPlayer.IsRepeating = false;
                    string tempString = "";
                    bool EmptySet = true;
                    // Lines starts at 1 and grows with each text line. For 3 mined blocks of one
                    // element and free cargo space, the text is one "+ 3 name" line and Lines is
                    // 2.
                    int Lines = 1;
                    for (int i = 0; i <= 6; i++)
                    {
                        int temp = ScreenManager.Player.Elements[i] - tempEl[i];
                        if (temp != 0)
                        {
                            EmptySet = false;
                            tempString += "+ " + temp + " " + ScreenManager.Player.GetElementName(i) + System.Environment.NewLine;
                            Lines++;
                        }
                    }
                        
                    if (!ScreenManager.Player.IsCargoSpaceAvailable()) 
                    { tempString += "Cargo Bay Full!" + System.Environment.NewLine; Lines++; }
                    if (EmptySet) {tempString += "No ore acquired!" + System.Environment.NewLine; Lines++;}

                    // The popup is added before ExitScreen, and UpdateElements runs after the
                    // counts are raised.
                    this.ScreenManager.AddScreen(new PopupBoxScreen(tempString, Lines, true), ControllingPlayer);
                                                                                                                               
                    ScreenManager.Player.UpdateElements();
                    ExitScreen();
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];
            // Input counts only while the cursor is inside the grid and the current band is
            // untouched. Once the band holds 1 or -1, further presses do nothing until the next
            // band.
            if (bx <= asteroidXUb)
            {
                if (hitBlock[bx, by] == 0)
                {
                    // Gamepad and keyboard are polled directly. A press counts only when it
                    // matches REGBtn: A for 0, B for 1, X for 2, Y for 3.
                    if ((GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.A) ||
                                          Keyboard.GetState().IsKeyDown(Keys.A)) && REGBtn == 0)
                    {
                        // Marks every solid tile from by down in the band's columns as mined. The
                        // break stops at the right edge when fewer than laserWidth columns remain.
                        for (int i = bx; i < bx + laserWidth; i++)
                        {
                            if (i > hitBlock.GetUpperBound(0)) { break; }
                            for (int j = by; j <= asteroidYUb; j++)
                            {

                                if (asteroid[i, j].Name != "SpaceTile")
                                {
                                    hitBlock[i, j] = 1;
                                    // The whole band is marked in one call, so hitBlock[bx, by] is
                                    // no longer 0 on the next call and a held button does not add
                                    // to totalBlocksHit again.
                                    totalBlocksHit++;
                                }
                            }

                        }
                    }
                    else
                    {
                        if ((GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.B) ||
                                              Keyboard.GetState().IsKeyDown(Keys.B)) && REGBtn == 1)
                        {
                            for (int i = bx; i < bx + laserWidth; i++)
                            {
                                if (i > hitBlock.GetUpperBound(0)) { break; }
                                for (int j = by; j <= asteroidYUb; j++)
                                {
                                    if (asteroid[i, j].Name != "SpaceTile")
                                    { hitBlock[i, j] = 1; totalBlocksHit++; }
                                }
                            }
                        }
                        else
                        {
                            if ((GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.X) ||
                                    Keyboard.GetState().IsKeyDown(Keys.X)) && REGBtn == 2)
                            {
                                for (int i = bx; i < bx + laserWidth; i++)
                                {
                                    if (i > hitBlock.GetUpperBound(0)) { break; }
                                    for (int j = by; j <= asteroidYUb; j++)
                                    {
                                        if (asteroid[i, j].Name != "SpaceTile")
                                        { hitBlock[i, j] = 1; totalBlocksHit++; }
                                    }
                                }
                            }
                            else
                            {
                                if ((GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.Y) ||
                                    Keyboard.GetState().IsKeyDown(Keys.Y)) && REGBtn == 3)
                                {
                                    for (int i = bx; i < bx + laserWidth; i++)
                                    {
                                        if (i > hitBlock.GetUpperBound(0)) { break; }
                                        for (int j = by; j <= asteroidYUb; j++)
                                        {
                                            if (asteroid[i, j].Name != "SpaceTile")
                                            {
                                                hitBlock[i, j] = 1;
                                                totalBlocksHit++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no matching button, any pressed keyboard key marks the
                                    // band -1. A wrong gamepad button alone leaves the band
                                    // untouched until the timeout marks it.
                                    if (Keyboard.GetState().GetPressedKeys().Length > 0)
                                    {
                                        for (int i = bx; i < bx + laserWidth; i++)
                                        {
                                            if (i > hitBlock.GetUpperBound(0)) { break; }
                                            for (int j = by; j <= asteroidYUb; j++)
                                            {
                                                if (asteroid[i, j].Name != "SpaceTile")
                                                {
                                                    hitBlock[i, j] = -1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        public override void Draw(GameTime gameTime)
        {
            // Clear the back buffer
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);
            // Recomputed on every draw from the current viewport.
            centerScreen = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

            SpriteBatch batch = ScreenManager.SpriteBatch;

            // Draw asteroids
            int blockSizeInPixel = 32;
            batch.Begin();

            // add scroller
            for (int b = 0; b < scrollv.Count; b++)
            {
                // Draw the scroller
                batch.Draw(scroller[b], scrollv[b], null, Color.White, 0f, Vector2.Zero, 2f, SpriteEffects.None, 1f);

            }


            // Centres the grid on the screen, then converts its pixel corners to block
            // coordinates. With a 1280x720 viewport and both upper bounds at 9, fromPixelV is
            // (496, 216), which gives fromX 15, toX 24, fromY 6 and toY 15. That is ten columns
            // and ten rows, snapped to the 32-pixel grid.
            Vector2 fromPixelV = centerScreen;
            fromPixelV.X -= (asteroidXUb * blockSizeInPixel) / 2;
            fromPixelV.Y -= (asteroidYUb * blockSizeInPixel) / 2;
            Vector2 toPixelV = fromPixelV;
            toPixelV.X += asteroidXUb * blockSizeInPixel;
            toPixelV.Y += asteroidYUb * blockSizeInPixel;

            Vector2 fromBlockV = fromPixelV;
            fromBlockV.X /= blockSizeInPixel;
            fromBlockV.Y /= blockSizeInPixel;
            Vector2 toBlockV = toPixelV;
            toBlockV.X /= blockSizeInPixel;
            toBlockV.Y /= blockSizeInPixel;

            int fromX = (int)fromBlockV.X;
            int toX = (int)toBlockV.X;
            int fromY = (int)fromBlockV.Y;
            int toY = (int)toBlockV.Y;

            // x - fromX and y - fromY turn screen block positions back into asteroid indexes, from
            // 0 up to each upper bound.
            for (int x = fromX; x <= toX; x++)
            {
                for (int y = fromY; y <= toY; y++)
                {
                    if (asteroid[x - fromX, y - fromY] != null)
                    {
                        // Highlights are drawn before the block, so the block sprite is layered
                        // over them. The scale of 32 / 16 draws each block at 2x.
                        if (hitBlock[x - fromX, y - fromY] == 1)
                        {
                            if (asteroid[x - fromX, y - fromY].Name != "SpaceTile")
                                mineHighlightBlock.Draw(ref batch, x * blockSizeInPixel, y * blockSizeInPixel, 0f, blockSizeInPixel / 16);
                        }
                        else if (hitBlock[x - fromX, y - fromY] == -1)
                        {
                            if (asteroid[x - fromX, y - fromY].Name != "SpaceTile")
                                mineHighlightBlockRed.Draw(ref batch, x * blockSizeInPixel, y * blockSizeInPixel, 0f, blockSizeInPixel / 16);
                        }
                        // Highlights the current laser band: laserWidth columns from bx, every row
                        // from by down.
                        if (x - fromX <= bx + laserWidth - 1 && x - fromX >= bx && y - fromY >= by)
                        {
                            if (asteroid[x - fromX, y - fromY].Name != "SpaceTile")
                            {
                                mineHighlightBlock.Draw(ref batch, x * blockSizeInPixel, y * blockSizeInPixel, 0f, blockSizeInPixel / 16);
                            }
                        }

                        asteroid[x - fromX, y - fromY].Draw(ref batch, x * blockSizeInPixel, y * blockSizeInPixel, 0f, blockSizeInPixel / 16);
                    }
                }
            }

            if (!finished)
            {
                // The texture of the required button is centred horizontally at y 600 until the
                // round ends.
                batch.Draw(BTNS[REGBtn], new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - BTNS[REGBtn].Width / 2, 600), Color.White);
            }


            batch.End();
           
            // Start fading back to black after a certain amount (TransitionPosition > 0f || pauseAlpha > 0f)
            if (TransitionPosition > 0f || pauseAlpha > 0f)
            {
                // The fade moves from the transition value toward 1 by half of pauseAlpha, so a
                // full pause lands halfway between the two.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
    }
}
