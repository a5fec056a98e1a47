/*
 * Runs the shipyard. At construction every ship file under the for-sale folder is parsed into a
 * Mob, and index picks the one on show. Left and right input cycle that index with wraparound,
 * behind a half-second cooldown kept by the stopwatch and canMove. UpdateShipyardText caches the
 * cost and label strings that Draw renders, and it must be rerun whenever index or the player's
 * ship changes. Pressing X opens a confirm box; accepting it charges the cost and rebuilds the
 * player's Entity from the same ship file, carrying over position, spawn point, waypoint and
 * credits. Two copies of a background texture scroll down behind both ships.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using EasyStorage;
using DorvaBex;
using DorvaBex.AI;
using DorvaBex.Objects;
using DorvaBex.Parse;

namespace GameStateManagement
{
    /// <summary>
    /// Screen where the player can trade in their ship for one of the ships for sale.
    /// </summary>
    class ShipyardScreen : GameScreen
    {
        private const string CREDITS = "CREDITS:";
        private const string BUY = "BUY";
        private const string BACK = "BACK";

        private ContentManager content;
        private float pauseAlpha;
        private Vector2 centerScreen;
        private SpriteFont sf;

        private Stopwatch watch = new Stopwatch();

        private Texture2D back;
        private Texture2D[] BTNS, textures;

        private List<Mob> Mobs = new List<Mob>();
        private int totalCost;
        /// <summary>
        /// Position in Mobs of the ship on show; Update and the input handlers wrap it into
        /// 0..Mobs.Count−1.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Cleared after each left or right step and set again by Update once the stopwatch passes
        /// 0.5 s, which limits cycling to about two steps a second while a key is held.
        /// </summary>
        bool canMove = true;
        private Texture2D scrollertex;
        private List<Texture2D> scroller = new List<Texture2D>();
        /// <summary>
        /// Y offsets of the two background copies, kept parallel to scroller.
        /// </summary>
        private List<Vector2> scrollv = new List<Vector2>();

        /// <summary>
        /// Indexed with the same texture slot as textures, so the two arrays must line up.
        /// </summary>
        private TextureData[] picInfo;

        private MessageBoxScreen confirmBuyMessageBox;
        private SoundEffect sfx;

        /// <summary>
        /// Label strings cached by UpdateShipyardText and drawn as-is by Draw.
        /// </summary>
        String playerShip, HPCargo, TradeIn, newShip, MHPCargo, complCost;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ShipyardScreen(ref Texture2D[] t, Texture2D[] Btns, ref TextureData[] picInfo)
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);

            BTNS = Btns;

            textures = t;

            this.picInfo = picInfo;

            // Load shipyard mobs
            string[] files = Directory.GetFiles("GameData/Mobs/ForSale/");

            // Mobs[i] is filled from files[i], so the list order follows the order
            // Directory.GetFiles returns.
            for (int i = 0; i <= files.Length - 1; i++)
            {
                Mobs.Add(new Mob());

                ShipFile shipy = new ShipFile(files[i]);
                shipy.Load();

                Mobs[i].MyShip.SetSize(shipy.width, shipy.height);
                Mobs[i].MyShip.Load();
                Mobs[i].MyShip.Value = shipy.value;

                string name;
                // NextBlock returning an empty string ends the loop, meaning the file has no more
                // blocks.
                while ((name = shipy.NextBlock()) != "")
                {
                    Block a = new Block();

                    // A single texture slot lookup keys both the texture array and picInfo, and
                    // that block type's properties are copied onto a fresh Block.
                    a.Graphic = t[Program.GetTextureSlot(name)];
                    a.Name = picInfo[Program.GetTextureSlot(name)].Name;
                    a.Description = picInfo[Program.GetTextureSlot(name)].Desc;
                    a.Stackable = picInfo[Program.GetTextureSlot(name)].Stackable;
                    a.SetStrength(picInfo[Program.GetTextureSlot(name)].Strength);
                    a.Weight = picInfo[Program.GetTextureSlot(name)].Weight;
                    a.Frequency = picInfo[Program.GetTextureSlot(name)].Freq;

                    Mobs[i].MyShip.LoadBlock(a);

                    // Each block lowers top speed by 0.1, so a 12-block ship ends 1.2 below its
                    // starting top speed.
                    Mobs[i].MyShip.TopSpeed -= 0.1f;
                }

                Mobs[i].MyShip.SetPos(Vector2.Zero);
                // Taken after all blocks are loaded, so the maximum equals whatever Structure the
                // loaded blocks left.
                Mobs[i].MyShip.MaxStructure = Mobs[i].MyShip.Structure;
                Mobs[i].MyShip.Acceleration = 0;
                
                // Drops the 22-character 'GameData/Mobs/ForSale/' prefix, leaving the file name.
                string val = files[i].Substring(22);
                    
                // The ship name is the text before the first space or dot, so 'Hauler.txt' gives
                // 'Hauler'; CreatePlayerShip later turns that name back into the file path.
                string[] value = val.Split(' ', '.');
                    
                Mobs[i].MyShip.Faction = "";
                Mobs[i].MyShip.Name = value[0];
            }

            StartWatch();

            // The two strips start 2048 apart. Update moves each one down 4 per frame and resets
            // it to −3376 once Y reaches 719. The second strip hits 720 after 512 frames, when the
            // first is at −1328, so the two swap roles and keep the 2048 gap.
            scrollv.Add(new Vector2(0, -3376));
            scrollv.Add(new Vector2(0, -1328));
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Picks one of two mining backgrounds with equal chance on each load.
            if (Program.Rand.NextDouble() < 0.5)
                scrollertex = content.Load<Texture2D>("Background/Mining/mining1");
            else
                scrollertex = content.Load<Texture2D>("Background/Mining/mining2");

            // Added twice so that scroller has one entry for each scrollv position.
            scroller.Add(scrollertex);
            scroller.Add(scrollertex);

            // Resets the player's ship pose before it is drawn for comparison.
            ScreenManager.Player.Rotation = 0f;
            ScreenManager.Player.Acceleration = 0f;
            ScreenManager.Player.RestoreOriginalGridPositions();

            sf = content.Load<SpriteFont>("planetFont");

            back = content.Load<Texture2D>("sback");

            sfx = content.Load<SoundEffect>("Audio/SFX/Menu/blip2");

            // Runs here because it reads ScreenManager.Player; AddScreen sets ScreenManager before
            // calling LoadContent, and the constructor has no manager yet.
            UpdateShipyardText();

            // Blocks the calling thread for half a second.
            Thread.Sleep(500);

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        private void StartWatch()
        {
            watch = Stopwatch.StartNew();
        }

        private double CheckWatch()
        {
            return watch.Elapsed.TotalSeconds;
        }

        private void StopWatch()
        {
            watch.Stop();
        }

        #region Update and Draw

        /// <summary>
        /// Updates the state of the screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passes false instead of the real covered flag, so the base transition logic never
            // treats this screen as covered; the real flag still drives pauseAlpha below.
            base.Update(gameTime, otherScreenHasFocus, false);

            
            // Wraps an out-of-range index to the other end of the list.
            if (index < 0)
                index = Mobs.Count - 1;
            if (index > Mobs.Count -1)
                index = 0;

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            for (int i = 0; i <= scrollv.Count - 1; i++)
            {
                scrollv[i] += new Vector2(0, 4);

                if (scrollv[i].Y >= 719)
                {
                    scrollv[i] = new Vector2(0, -3376);
                }
            }

            // Re-arms input every half second and restarts the timer, whether or not a step
            // happened.
            if (CheckWatch() > 0.5)
            {
                StartWatch();
                canMove = true;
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

            if (canMove)
            {
                // Left steps back with wraparound (index 0 of 4 ships becomes 3), plays the blip,
                // starts the cooldown and refreshes the cached text; the Right branch below
                // mirrors it.
                if ((Keyboard.GetState().IsKeyDown(Keys.Left)) || (GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadLeft)) || (GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickLeft)))
                {
                    index--;

                    if (index < 0)
                        index = Mobs.Count - 1;

                    sfx.Play();

                    canMove = false;
                    StartWatch();

                    UpdateShipyardText();
                }

                if ((Keyboard.GetState().IsKeyDown(Keys.Right)) || (GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadRight)) || (GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickRight)))
                {
                    index++;

                    if (index > Mobs.Count -1)
                        index = 0;

                    sfx.Play();

                    canMove = false;
                    StartWatch();

                    UpdateShipyardText();
                }
            }

            // There is no cooldown here. Once the confirm box is added it is the topmost screen,
            // and ScreenManager gives input only to the first active screen from the top, so this
            // handler stops running while the box is up. Choosing the ship already owned, matched
            // by name, does nothing.
            if(Keyboard.GetState().IsKeyDown(Keys.X) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.X))
            {
                if(ScreenManager.Player.Name != Mobs[index].MyShip.Name)
                {
                    string msg = String.Concat("Do you want to buy a ", Mobs[index].MyShip.Name, " for ", totalCost, " cr?");

                    confirmBuyMessageBox = new MessageBoxScreen(msg);

                    confirmBuyMessageBox.Accepted += ConfirmBuyMessageBoxAccepted;

                    ScreenManager.AddScreen(confirmBuyMessageBox, ControllingPlayer);

                    UpdateShipyardText();
                }
            }

            // Y leaves the shipyard with no confirmation.
            if (Keyboard.GetState().IsKeyDown(Keys.Y) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.Y))
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Builds a brand-new Entity from the chosen ship file. Only the values saved into locals
        /// first (position, spawn point, waypoint and its name, credits) carry over; all other
        /// state comes from the new Entity and the file.
        /// </summary>
        private void CreatePlayerShip(string shipname)
        {
            ShipFile ship;
                       
            Vector2 PlayerPosition = ScreenManager.Player.Pos;
            Vector2 SpawnPosition = ScreenManager.Player.SpawnPos;
            Vector2 WayPointPosition = ScreenManager.Player.WayPoint;
            int playerMoney = ScreenManager.Player.Credits;
            string oldwaypointname = ScreenManager.Player.WayPointName;
            
            //Replace Player ship with new ship
            ScreenManager.Player = new Entity();

            ship = new ShipFile("GameData/Mobs/ForSale/" + shipname + ".txt");
            
            ship.Load();
            ScreenManager.Player.SetSize(ship.width, ship.height);
            ScreenManager.Player.SetMaxFuel(10.0f);
            ScreenManager.Player.Load();
            ScreenManager.Player.Value = ship.value;
            ScreenManager.Player.WayPointName = oldwaypointname;

            ScreenManager.Player.WayPoint = WayPointPosition;
            ScreenManager.Player.Pos = PlayerPosition;
            ScreenManager.Player.Credits = playerMoney;
            ScreenManager.Player.SpawnPos = SpawnPosition;

            string name;
            while ((name = ship.NextBlock()) != "")
            {
                Block a = new Block();

                a.Graphic = textures[Program.GetTextureSlot(name)];
                a.Name = picInfo[Program.GetTextureSlot(name)].Name;
                a.Description = picInfo[Program.GetTextureSlot(name)].Desc;
                a.Stackable = picInfo[Program.GetTextureSlot(name)].Stackable;
                a.SetStrength(picInfo[Program.GetTextureSlot(name)].Strength);
                a.Weight = picInfo[Program.GetTextureSlot(name)].Weight;
                a.Frequency = picInfo[Program.GetTextureSlot(name)].Freq;

                ScreenManager.Player.LoadBlock(a);

                // Applies the same 0.1 top-speed penalty per block as the for-sale copies in the
                // constructor.
                ScreenManager.Player.TopSpeed -= 0.1f;
            }

            ScreenManager.Player.Name = shipname;
            ScreenManager.Player.ChangeCredits(0);

            ScreenManager.Player.SetDamage(0);
        }

        private void ConfirmBuyMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // totalCost can be negative when the trade-in is worth more: a 500 cr ship against an
            // 800 cr trade-in gives −300, and ChangeCredits(300) then pays the player.
            if (ScreenManager.Player.Credits >= totalCost)
            {
                // Credits are charged on the old Entity before CreatePlayerShip runs; that method
                // copies Credits across, so the charge carries into the new ship.
                ScreenManager.Player.ChangeCredits(-totalCost);
                ScreenManager.Player.LaserWidth = 1;

                CreatePlayerShip(Mobs[index].MyShip.Name);

                ScreenManager.RemoveScreen(confirmBuyMessageBox);

                ScreenManager.AddScreen(new PopupBoxScreen("Ship purchase compelete!", 1, true), ControllingPlayer);
            
                // Recomputes the cost and labels, because the player's ship name and value have
                // changed.
                UpdateShipyardText();
            }
            else
            {
                ScreenManager.RemoveScreen(confirmBuyMessageBox);

                ScreenManager.AddScreen(new PopupBoxScreen("Not enough credits!", 1, true), ControllingPlayer);
            }
        }

        /// <summary>
        /// Centres msg on the viewport's horizontal middle and on y vertically, so a 200×30 string
        /// at y 290 gets its top-left at (middle − 100, 275).
        /// </summary>
        void CenterText(ref SpriteBatch sb, string msg, float y, Color c)
        {
            Vector2 textsize = sf.MeasureString(msg);

            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, y);
            sb.DrawString(sf, msg, position - textsize / 2, c);
        }

        private void UpdateShipyardText()
        {
            if (index != Mobs.Count)
            {
                if (index >= 0)
                {
                    // The cost is the selected ship's value minus the player's current ship value,
                    // which is the trade-in: 1200 against 400 gives 800.
                    totalCost = Mobs[index].MyShip.Value - ScreenManager.Player.Value;
                }
            }

            playerShip = "Player ship: " + ScreenManager.Player.Name;
            HPCargo = "HP: " + ScreenManager.Player.MaxStructure + ", CARGO: " + ScreenManager.Player.CargoSpace;
            TradeIn = "Trade-in: +" + ScreenManager.Player.Value + " cr.";
            newShip = "New ship: " + Mobs[index].MyShip.Name;
            MHPCargo = "HP: " + Mobs[index].MyShip.MaxStructure + ", CARGO: " +
                                Mobs[index].MyShip.CargoSpace;
            complCost = "Total Cost: " + totalCost + " cr.";

        }

        /// <summary>
        /// Draws the shipyard screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            centerScreen = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;


            spriteBatch.Begin();

            for (int i = 0; i <= scrollv.Count - 1; i++)
            {
                spriteBatch.Draw(scroller[i], scrollv[i], null, Color.White, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 1f);
            }

            spriteBatch.Draw(back, new Vector2(254f, 65f), Color.White);
     
            // GetUpperBound(0) is the grid's first-dimension length minus one; multiplied by 16
            // and halved, it gives the offset from x 640, so a bound of 9 places the ship at 640 −
            // 72 = 568.
            Vector2 place1 = new Vector2( 640 - ((ScreenManager.Player.Grid.GetUpperBound(0) * 16) / 2), 115);
            Vector2 place2 = new Vector2(640 - ((Mobs[index].MyShip.Grid.GetUpperBound(0 ) * 16) / 2), 390);

            ScreenManager.Player.Draw(ref spriteBatch, place1);
            Mobs[index].MyShip.Draw(ref spriteBatch, place2);
            
            spriteBatch.DrawString(sf, CREDITS, new Vector2(810, 95), Color.White);
            spriteBatch.DrawString(sf, ScreenManager.Player.StrCredits, new Vector2(810, 125), Color.LightGreen); 

            CenterText(ref spriteBatch, playerShip, 290, Color.White);
            CenterText(ref spriteBatch, HPCargo, 315, Color.White);
            CenterText(ref spriteBatch, TradeIn, 340, Color.LightGreen);            

            CenterText(ref spriteBatch, newShip, 540, Color.White);
            CenterText(ref spriteBatch, MHPCargo, 570, Color.White);

            // Drawn in red when the player cannot afford the cost, matching the check in
            // ConfirmBuyMessageBoxAccepted.
            if (ScreenManager.Player.Credits < totalCost)
                CenterText(ref spriteBatch, complCost, 595, Color.IndianRed);
            else
                CenterText(ref spriteBatch, complCost, 595, Color.LightGreen);

            spriteBatch.Draw(BTNS[2], new Vector2(305, 405), Color.White);
            spriteBatch.Draw(BTNS[3], new Vector2(900, 405), Color.White);

            spriteBatch.DrawString(sf, BUY, new Vector2(305 + 10, 405 + BTNS[0].Height + 25), Color.White);
            spriteBatch.DrawString(sf, BACK, new Vector2(905 -5, 405 + BTNS[0].Height + 25), Color.White);

            spriteBatch.End();
            
            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // With no pause fade this is 1 − TransitionAlpha; at full pauseAlpha it lerps
                // halfway to 1, so a fully shown screen (TransitionAlpha 1) darkens to 0.5.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        #endregion
    }
}
