/*
 * Runs the trade screen for one planet: left and right step through element types, X and B buy or
 * sell one unit, and with RB held X buys as many as credits, cargo and stock allow while B sells
 * the whole hold. Trades change the player's holdings and credits and the stock counts inside the
 * caller's Prices array, then UpdateElementText rebuilds the cached strings Draw shows. Two
 * stopwatches checked in Update re-arm the canMove and goQuick flags that HandleInput clears after
 * each action, limiting how fast held keys repeat.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using DorvaBex.Parse;
using DorvaBex;

namespace GameStateManagement
{
    /// <summary>
    /// This screen lets the player buy and sell elements at the current planet.
    /// </summary>
    class TradeScreen : GameScreen
    {
        #region Fields
        #region Content Variables
        private ContentManager content;
        /// <summary>
        /// Darkening from 0 to 1 applied in Draw while a popup covers this screen; Update moves it
        /// by 1/32 per update, so a full fade takes 32 updates.
        /// </summary>
        private float pauseAlpha;
        private Vector2 centerScreen;
        private SpriteFont sf, bigFont;
        private Texture2D back, scrollertex;
        private Texture2D[] BTNS, textures;
        private TextureData[] picInfo;
        /// <summary>
        /// Shared with the caller: element prices and stock per planet, indexed by planet and then
        /// by element index; buying and selling change the counts in place.
        /// </summary>
        private PlanetPrices[] Prices;
        private int Planet;
        /// <summary>
        /// Times the left/right repeat; canMove is re-armed once it passes 0.5 seconds.
        /// </summary>
        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// Times buy and sell repeats; goQuick is re-armed once it passes 0.15 seconds.
        /// </summary>
        private Stopwatch watchBtn = new Stopwatch();
        /// <summary>
        /// Element currently shown, kept within the bounds of Player.Elements by wrapping in
        /// HandleInput; the same index reads the Prices element arrays, which must be at least that
        /// long.
        /// </summary>
        private int index = 0;
        private bool canMove = true;
        private bool goQuick = true;
        private SoundEffect sfx;
        /// <summary>
        /// Paired by position with scrollv: scroller[x] is drawn at scrollv[x], so both lists need
        /// the same count.
        /// </summary>
        private List<Texture2D> scroller = new List<Texture2D>();
        private List<Vector2> scrollv = new List<Vector2>();
        /// <summary>
        /// Filled in LoadContent; Draw uses index 0 for the credits label, 1 for the help line, 2
        /// and 3 under the RB buttons and 4 to 6 under the normal buttons.
        /// </summary>
        private List<String> strings = new List<String>();
        private String elementText = "";
        private String amountInHold = "";
        private String available = "";
        private String cost = "";
        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public TradeScreen(ref Texture2D[] t, Texture2D[] Btns, ref TextureData[] picInfo, int planet, ref PlanetPrices[] pp)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            BTNS = Btns;
            textures = t;
            this.picInfo = picInfo;
            StartWatch();
            StartBtnWatch();
            Prices = pp;
            Planet = planet;
            // The two background copies start 2048 pixels apart vertically; Update moves both down
            // and sends each back to -3376 on wrap.
            scrollv.Add(new Vector2(0, -3376));
            scrollv.Add(new Vector2(0, -1328));
        }

        public override void LoadContent()
        {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                bigFont = content.Load<SpriteFont>("BigQuartz");
                // Picks one of two backgrounds with even odds; the same texture is added twice
                // because each scroll position in scrollv needs its own list entry.
                if (DorvaBex.Program.Rand.NextDouble() < 0.5)
                    scrollertex = content.Load<Texture2D>("Background/Combat/combat1");
                else
                    scrollertex = content.Load<Texture2D>("Background/Mining/mining2");
                scroller.Add(scrollertex);
                scroller.Add(scrollertex);
                sf = content.Load<SpriteFont>("planetFont");
                back = content.Load<Texture2D>("tback");
                strings.Add("CREDITS:");
                strings.Add("DPAD UP - Prices, RB - Buy/Sell all");
                strings.Add("BUY ALL");
                strings.Add("SELL ALL");
                strings.Add("BUY");
                strings.Add("SELL");
                strings.Add("BACK");
                sfx = content.Load<SoundEffect>("Audio/SFX/Menu/blip1");
                // Fills the cached strings before the first Draw, which reads them without
                // checking; it needs Prices, Planet and index already set by the constructor.
                UpdateElementText();
                Thread.Sleep(500);
                // once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion
            #region Watches
        private void StartWatch()
        {
            // Replaces the stopwatch with a new running one, which restarts the count from zero.
            watch = Stopwatch.StartNew();
        }
        private void StartBtnWatch()
        {
            watchBtn = Stopwatch.StartNew();
        }
        private double CheckWatch()
        {
            return watch.Elapsed.TotalSeconds;
        }
        private double CheckBtnWatch()
        {
            return watchBtn.Elapsed.TotalSeconds;
        }
        private void StopWatch()
        {
            watch.Stop();
        }
            #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base receives false for coveredByOtherScreen, so its transition logic never
            // starts hiding this screen because of a popup; pauseAlpha dims it instead.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);

            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            for (int x = 0; x <= scrollv.Count - 1; x++)
            {
                // Each copy moves down 4 pixels per update; the copy starting at -3376 reaches 720
                // after 1024 updates and jumps back, the one at -1328 after 512.
                scrollv[x] += new Vector2(0, 4);
                if (scrollv[x].Y >= 719)
                {
                    scrollv[x] = new Vector2(0, -3376);
                }
            }
            // Re-arms left/right movement every half second; HandleInput also restarts this watch
            // after a move, so the next step waits a full 0.5 seconds.
            if (CheckWatch() > 0.5)
            {
                StartWatch();
                canMove = true;
            }
            // Same pattern for buy and sell, allowing one action per 0.15 seconds while a button
            // is held.
            if (CheckBtnWatch() > 0.15)
            {
                StartBtnWatch();
                goQuick = true;
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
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

            // Left and right are both checked under one canMove test, so pressing both in the same
            // frame steps back and forward again, leaving index unchanged.
            if (canMove)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Left) ||
                    GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadLeft))
                {
                    index--;
                    // Wraps to the last element, e.g. with five elements left from 0 gives 4.
                    if (index < 0)
                        index = ScreenManager.Player.Elements.Length - 1;
                    sfx.Play();
                    canMove = false;
                    UpdateElementText();
                    StartWatch();
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Right) ||
                    GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadRight))
                {
                    index++;
                    if (index > (ScreenManager.Player.Elements.Length - 1))
                        index = 0;
                    sfx.Play();
                    canMove = false;
                    UpdateElementText();
                    StartWatch();
                }
            }
            // With RB held, X and B act on whole amounts; goQuick is tested once here, so X and B
            // together in one frame both run.
            if ((Keyboard.GetState().IsKeyDown(Keys.R) ||
                GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.RightShoulder)) && goQuick)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.X) ||
                    GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.X))
                {
                    int amtPurchase = 0;
                    int cargoSpace = ScreenManager.Player.AmtCargoSpaceAvailable();
                    // Integer division gives the most units affordable, then cargo space and
                    // planet stock cap it: 1000 credits at 30 each gives 33, cargo 20 cuts it to
                    // 20, stock 12 to 12, costing 360.
                    amtPurchase = ScreenManager.Player.Credits / Prices[Planet].PlanetElementPrices[index];
                    if (amtPurchase > cargoSpace)
                    {
                        amtPurchase = cargoSpace;
                    }
                    if (Prices[Planet].PlanetElementCounts[index] < amtPurchase)
                    {
                        amtPurchase = Prices[Planet].PlanetElementCounts[index];
                    }
                    int cost = amtPurchase * Prices[Planet].PlanetElementPrices[index];
                    // A zero amount, from too few credits, no cargo space or no stock, falls
                    // through to the popup.
                    if (ScreenManager.Player.Credits >= cost && amtPurchase > 0)
                    {
                        ScreenManager.Player.ChangeCredits(-cost);
                        Prices[Planet].PlanetElementCounts[index] -= amtPurchase;
                        ScreenManager.Player.Elements[index] += amtPurchase;
                    }
                    else
                    {
                        if (amtPurchase == 0)
                            ScreenManager.AddScreen(new PopupBoxScreen("Cannot buy! Not enough credits or none left!", 1, true), ControllingPlayer);
                        else
                            ScreenManager.AddScreen(new PopupBoxScreen("Not enough credits!", 1, true), ControllingPlayer);
                    }
                    // Clearing goQuick and restarting the button watch holds off the next buy or
                    // sell for 0.15 seconds.
                    goQuick = false;
                    StartBtnWatch();
                    UpdateElementText();
                }
                if (Keyboard.GetState().IsKeyDown(Keys.B) ||
                    GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.B))
                {
                    int saleCost, amtSale;
                    // The whole hold is sold at this planet's price and added to its stock; an
                    // empty hold only shows a popup.
                    amtSale = ScreenManager.Player.Elements[index];
                    if (amtSale > 0)
                    {
                        saleCost = amtSale * Prices[Planet].PlanetElementPrices[index];
                        ScreenManager.Player.ChangeCredits(saleCost);
                        Prices[Planet].PlanetElementCounts[index] += amtSale;
                        ScreenManager.Player.Elements[index] = 0;
                    }
                    else
                    {
                        ScreenManager.AddScreen(new PopupBoxScreen("Nothing to sell!", 1, true), ControllingPlayer);
                    }
                    goQuick = false;
                    StartBtnWatch();
                    UpdateElementText();
                }
            }
            else
            {
                if (goQuick)
                {
                    if (Keyboard.GetState().IsKeyDown(Keys.X) ||
                        GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.X))
                    {
                        // Single buy needs stock left, free cargo and more credits than the unit
                        // price; if any check fails nothing happens and no popup is shown.
                        if (Prices[Planet].PlanetElementCounts[index] > 0 &&
                            ScreenManager.Player.Credits > Prices[Planet].PlanetElementPrices[index] &&
                            ScreenManager.Player.IsCargoSpaceAvailable())
                        {
                            ScreenManager.Player.Elements[index]++;
                            Prices[Planet].PlanetElementCounts[index]--;
                            ScreenManager.Player.ChangeCredits(-Prices[Planet].PlanetElementPrices[index]);
                        }
                        goQuick = false;
                        StartBtnWatch();
                        UpdateElementText();
                    }
                    if (Keyboard.GetState().IsKeyDown(Keys.B) ||
                        GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.B))
                    {
                        // Single sell returns one unit to the planet's stock at the current price;
                        // with none held it does nothing.
                        if (ScreenManager.Player.Elements[index] > 0)
                        {
                            ScreenManager.Player.Elements[index]--;
                            Prices[Planet].PlanetElementCounts[index]++;
                            ScreenManager.Player.ChangeCredits(Prices[Planet].PlanetElementPrices[index]);
                        }
                        goQuick = false;
                        StartBtnWatch();
                        UpdateElementText();
                    }
                }
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Up) ||
                    GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadUp))
            {
                String msg = "";
                // Holds one difference per planet index, so this loop needs Prices to hold at most
                // five planets.
                int[] amtDifferences = new int[5];
                for (int x = 0; x <= Prices.Length - 1; x++)
                {
                    if (x != Planet)
                    {
                        // Difference is the other planet's price minus this one's, for every
                        // planet but the current one: 26 there against 20 here reads "gain:
                        // +6cr.", 15 there reads "loss: -5cr." with the sign from the number.
                        amtDifferences[x] = (Prices[x].PlanetElementPrices[index] -
                            Prices[Planet].PlanetElementPrices[index]);
                        if (amtDifferences[x] >= 0)
                            msg += Prices[x].Name + ": " + Prices[x].PlanetElementPrices[index] +
                                " cr.\ngain: +" + amtDifferences[x] + "cr.\n";
                        else
                            msg += Prices[x].Name + ": " + Prices[x].PlanetElementPrices[index] +
                                " cr.\nloss: " + amtDifferences[x] + "cr.\n";
                    }
                }
                ScreenManager.AddScreen(new PopupBoxScreen(
                    msg, 9, true), ControllingPlayer);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Y) ||
                GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.Y))
            {
                ScreenManager.Player.UpdateElements();
                ExitScreen();
            }                
        }

        /// <summary>
        /// Centers msg horizontally on the viewport with y as the text's vertical middle, not its
        /// top: a 200 by 30 string at y 290 on a 1280-wide viewport is drawn from (540, 275).
        /// </summary>
        private void CenterText(ref SpriteBatch sb, String msg, float y, Color c)
        {            
            Vector2 size = sf.MeasureString(msg);
            Vector2 Vec = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, y);
            sb.DrawString(sf, msg, Vec - (size / 2), c);
        }
        /// <summary>
        /// Same centering as CenterText, measured and drawn with the large font.
        /// </summary>
        private void CenterTextBig(ref SpriteBatch sb, String msg, float y, Color c)
        {
            Vector2 size = bigFont.MeasureString(msg);
            Vector2 Vec = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, y);
            sb.DrawString(bigFont, msg, Vec - (size / 2), c);
        }
        /// <summary>
        /// Rebuilds the four cached strings from index, the player's holdings and cargo, and this
        /// planet's stock and price; every change to those must be followed by a call, since Draw
        /// shows only the cached text.
        /// </summary>
        private void UpdateElementText()
        {
            elementText = "<- " + ScreenManager.Player.GetElementName(index) + " ->";
            amountInHold = "Amount in hold: " + ScreenManager.Player.Elements[index];
            available = "Available: " + Prices[Planet].PlanetElementCounts[index] + ", CARGO: " +
                ScreenManager.Player.AmtCargoSpaceAvailable() + "/" + ScreenManager.Player.CargoSpace;
            cost = "Cost: " + Prices[Planet].PlanetElementPrices[index] + " cr. each";
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
                ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

                centerScreen = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
                for (int x = 0; x <= scrollv.Count - 1; x++)
                {
                    // Each background copy is drawn at double scale, at its scrollv position.
                    spriteBatch.Draw(scroller[x], scrollv[x], null, Color.White, 0, Vector2.Zero, 2, SpriteEffects.None, 1f);
                }
                spriteBatch.Draw(back, new Vector2(254, 65), Color.White);
                spriteBatch.DrawString(sf, strings[0], new Vector2(810, 95), Color.White);
                // Credits come straight from the player each frame rather than from the cached
                // strings.
                spriteBatch.DrawString(sf, this.ScreenManager.Player.StrCredits, new Vector2(810, 125), Color.LightGreen);
                CenterTextBig(ref spriteBatch, elementText, 220, Color.White);
                CenterText(ref spriteBatch, amountInHold, 290, Color.White);
                CenterText(ref spriteBatch, available, 315, Color.White);
                CenterText(ref spriteBatch, cost, 340, Color.LightGreen);
                CenterText(ref spriteBatch, strings[1], 400, Color.Orange);

                // The button row reads RB directly so it matches the mode HandleInput uses: two
                // buttons for buy all and sell all, or three for buy, sell and back.
                if (Keyboard.GetState().IsKeyDown(Keys.R) ||
                    GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.RightShoulder))
                {
                    spriteBatch.Draw(BTNS[2], new Vector2(350, 445), Color.White);
                    spriteBatch.Draw(BTNS[1], new Vector2(600, 445), Color.White);
                    // Labels sit 25 pixels below the bottom of the buttons, using the BTNS[0]
                    // height for all of them.
                    spriteBatch.DrawString(sf, strings[2], new Vector2(330, 445 + BTNS[0].Height + 25), Color.White);
                    spriteBatch.DrawString(sf, strings[3], new Vector2(570, 445 + BTNS[0].Height + 25), Color.White);
                }
                else
                {
                    spriteBatch.Draw(BTNS[2], new Vector2(350, 445), Color.White);
                    spriteBatch.Draw(BTNS[1], new Vector2(600, 445), Color.White);
                    spriteBatch.Draw(BTNS[3], new Vector2(860, 445), Color.White);
                    spriteBatch.DrawString(sf, strings[4], new Vector2(350, 445 + BTNS[0].Height + 25), Color.White);
                    spriteBatch.DrawString(sf, strings[5], new Vector2(600, 445 + BTNS[0].Height + 25), Color.White);
                    spriteBatch.DrawString(sf, strings[6], new Vector2(860, 445 + BTNS[0].Height + 25), Color.White);
                }
                spriteBatch.End();

                // If the game is transitioning on or off, fade it out to black.
                if (TransitionPosition > 0 || pauseAlpha > 0)
                {
                    // Fully on with a popup over it, TransitionAlpha is 1 and pauseAlpha 1, so
                    // alpha is Lerp(0, 1, 0.5) = 0.5 and the screen shows at half brightness.
                    float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                    ScreenManager.FadeBackBufferToBlack(alpha);
                }
        }
        #endregion
    }
}
