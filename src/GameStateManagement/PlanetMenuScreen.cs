/*
 * Spaceport menu for the docked planet, with entries for trade, refuelling, repair, shipyard,
 * laser upgrade, waypoint and retirement. The constructor builds the entries, wires each one to a
 * handler and starts the planet music. SetMenuEntryText writes the price texts from the player's
 * state; it runs again after each purchase and every five seconds from Update. Purchase handlers
 * check credits, change the player's state and charge the cost, while trade and shipyard push
 * their own screens with the shared textures and price data.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using System;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The spaceport menu shown when the player docks at a planet.
    /// </summary>
    class PlanetMenuScreen : MenuScreen
    {
        /// <summary>
        /// Credits per unit of missing fuel; repairPrice plays the same role for missing structure.
        /// </summary>
        const int fuelPrice = 15;

        int refuelPrice = 0;
        /// <summary>
        /// Index into Planets of the planet the waypoint entry currently offers.
        /// </summary>
        int index = 0;

        MenuEntry sellMenuEntry;
        MenuEntry refuelMenuEntry;
        MenuEntry waypointMenuEntry;
        MenuEntry repairMenuEntry;
        MenuEntry shipyardMenuEntry;
        MenuEntry upgradeMenuEntry;
        MenuEntry retire1MenuEntry;
        MenuEntry retire2MenuEntry;

        Microsoft.Xna.Framework.Media.Song pausetheme;
        Microsoft.Xna.Framework.Media.Song menutheme;

        int repairPrice;
        /// <summary>
        /// The last computed repair cost; the repair handler charges this amount.
        /// </summary>
        int repairTotalPrice;

        string[] Planets;
        Microsoft.Xna.Framework.Vector2[] Locations;

        Microsoft.Xna.Framework.Graphics.Texture2D[] textures;
        Microsoft.Xna.Framework.Graphics.Texture2D[] BTNS;
        DorvaBex.Parse.TextureData[] picInfo;
        DorvaBex.Parse.PlanetPrices[] Prices;

        /// <summary>
        /// Index of the docked planet, handed to TradeScreen.
        /// </summary>
        int PlanetNum;

        /// <summary>
        /// Times the five-second refresh of the entry texts in Update.
        /// </summary>
        System.Diagnostics.Stopwatch watch;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlanetMenuScreen(DorvaBex.Objects.Entity p, string[] PlanetNames, Vector2[] PlanetLocations, ref Microsoft.Xna.Framework.Graphics.Texture2D[] t,
            Microsoft.Xna.Framework.Graphics.Texture2D[] btns, DorvaBex.Parse.TextureData[] picInfo, Microsoft.Xna.Framework.Media.Song planetMenu, Microsoft.Xna.Framework.Media.Song pauseTheme, Microsoft.Xna.Framework.Media.Song menuTheme, int planet, ref DorvaBex.Parse.PlanetPrices[] prices)
            : base("Welcome to the " + PlanetNames[planet] + " spaceport.")
        {
            sellMenuEntry = new MenuEntry("Visit the trade center...");
            // These four texts depend on the player and are filled in by SetMenuEntryText at the
            // end of the constructor.
            refuelMenuEntry = new MenuEntry(string.Empty);
            waypointMenuEntry = new MenuEntry(string.Empty);
            repairMenuEntry = new MenuEntry(string.Empty);
            upgradeMenuEntry = new MenuEntry(string.Empty);
            shipyardMenuEntry = new MenuEntry("Visit the shipyard...");
            retire1MenuEntry = new MenuEntry("Retire to mining colony... (250000 cr.)");
            retire2MenuEntry = new MenuEntry("Retire to private moon... (1000000 cr.)");

            Planets = PlanetNames;
            Locations = PlanetLocations;

            BTNS = btns;

            textures = t;

            this.picInfo = picInfo;

            Prices = prices;
            PlanetNum = planet;

            MenuEntry backMenuEntry = new MenuEntry("Back");

            // Hook up menu event handlers.
            sellMenuEntry.Selected += SellMenuEntrySelected;
            refuelMenuEntry.Selected += RefuelMenuEntrySelected;
            waypointMenuEntry.Selected += WaypointMenuEntrySelected;
            repairMenuEntry.Selected += RepairMenuEntrySelected;
            upgradeMenuEntry.Selected += upgradeMenuEntrySelected;
            shipyardMenuEntry.Selected += ShipyardMenuEntrySelected;
            retire1MenuEntry.Selected += CheapRetireMenuEntrySelected;
            retire2MenuEntry.Selected += ExpensiveRetireMenuEntrySelected;
            backMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(sellMenuEntry);
            // The menu shows entries in the order of these Add calls.
            MenuEntries.Add(refuelMenuEntry);
            MenuEntries.Add(repairMenuEntry);
            MenuEntries.Add(shipyardMenuEntry);
            MenuEntries.Add(upgradeMenuEntry);
            MenuEntries.Add(waypointMenuEntry);
            MenuEntries.Add(retire1MenuEntry);
            MenuEntries.Add(retire2MenuEntry);
            MenuEntries.Add(backMenuEntry);

            this.pausetheme = pauseTheme;
            this.menutheme = menuTheme;

            // The planet music loops while the spaceport menu is open.
            Microsoft.Xna.Framework.Media.MediaPlayer.Play(planetMenu);
            Microsoft.Xna.Framework.Media.MediaPlayer.IsRepeating = true;
            // Must be set before SetMenuEntryText, which uses it for the repair cost.
            repairPrice = 10;
            SetMenuEntryText(p);

            StartWatch();
        }

        private void StartWatch()
        {
            watch = System.Diagnostics.Stopwatch.StartNew();
        }

        private double CheckWatch()
        {
            return watch.Elapsed.TotalSeconds;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Every five seconds the texts are rebuilt from ScreenManager.Player, so the prices
            // follow changes made on other screens.
            if (CheckWatch() > 5)
            {
                SetMenuEntryText(ScreenManager.Player);
                StartWatch();
            }
        }

        private void SetMenuEntryText(DorvaBex.Objects.Entity p)
        {
            // MaxFuel 100 with CurrentFuel 60 gives 15 x 40 = 600 cr.; a full tank gives 0 and the
            // full-tank text.
            refuelPrice = (int)Math.Round(fuelPrice * (p.MaxFuel - p.CurrentFuel), 0);
            if (refuelPrice == 0)
                refuelMenuEntry.Text = "You have a full tank of fuel!";
            else
            {
                refuelMenuEntry.Text = "Refuel: " + refuelPrice + " cr.";
            }
            if (p.Structure == p.MaxStructure)
                repairMenuEntry.Text = "Your ship needs no repair!";
            else
            {
                // With 10 per point and 30 points missing, the cost is 300. When the ship is
                // undamaged, this value is not updated.
                repairTotalPrice = (int)(repairPrice * (p.MaxStructure - p.Structure));
                repairMenuEntry.Text = "Repair: " + repairTotalPrice + " cr.";
            }

            // Shows the planet at index, which the next selection stores as the waypoint.
            waypointMenuEntry.Text = "Set travel waypoint to: " + Planets[index];

            // 3 is the max Laserlevel since 3 is the max Laserwidth

            // can we upgrade the laser? - meaning is it already maxed out?
            if (p.LaserWidth < 3)
            {
                // get the current laser level
                int currentLaserlevel = p.LaserWidth;
                // is there already a laser
                if (p.LaserWidth > 0)

                    upgradeMenuEntry.Text = "Upgrade miner laser to Level " + (currentLaserlevel + 1).ToString() + ": " + ((p.LaserWidth + 1) * 10000).ToString() + " cr.";
                else
                    upgradeMenuEntry.Text = "Upgrade miner laser to Level " + 2.ToString() + ": " + ((p.LaserWidth + 1) * 10000).ToString() + " cr.";

            }
            else
            {
                // Reached at LaserWidth 3 or more. Below that, the offer costs (LaserWidth + 1) x
                // 10000 cr.: width 1 shows Level 2 for 20000 cr., and width 0 also shows Level 2,
                // for 10000 cr.
                upgradeMenuEntry.Text = "Mining laser is maxed out at Level 3.";


            }
        }

        void SellMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Passes the shared textures, picture info and price table by ref, together with this
            // planet's index.
            ScreenManager.AddScreen(new TradeScreen(ref textures, BTNS, ref picInfo, PlanetNum, ref Prices),
                                         ControllingPlayer);
       }

       

        void upgradeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            // Credits must be strictly greater than the cost, (LaserWidth + 1) x 10000, which is
            // read before the width is raised.
            if (ScreenManager.Player.Credits > (ScreenManager.Player.LaserWidth+1) * 10000)
            {
                // can the laser be upgraded (maxed?)
                if (ScreenManager.Player.LaserWidth <3)
                {
                    // adapt credits
                    ScreenManager.Player.ChangeCredits(-((ScreenManager.Player.LaserWidth + 1) * 10000));

                    //adapt Laserwidth
                    ScreenManager.Player.LaserWidth=ScreenManager.Player.LaserWidth+1;
                    // Refreshes the entries, so the next upgrade price or the maxed-out text shows
                    // at once.
                    SetMenuEntryText(ScreenManager.Player);
                }
            }

           

        }

        void RefuelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Charges refuelPrice as last computed by SetMenuEntryText, and credits must be
            // strictly greater than that price.
            if (ScreenManager.Player.Credits > refuelPrice)
            {
                if (ScreenManager.Player.CurrentFuel != ScreenManager.Player.MaxFuel)
                {
                    ScreenManager.Player.CurrentFuel = ScreenManager.Player.MaxFuel;
                    ScreenManager.Player.ChangeCredits(-refuelPrice);
                    SetMenuEntryText(ScreenManager.Player);
                }
            }
        }

        void RepairMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.Player.Credits > repairTotalPrice)
            {
                if (ScreenManager.Player.Structure != ScreenManager.Player.MaxStructure)
                {
                    // Repairs first, then charges repairTotalPrice, then refreshes the texts.
                    ScreenManager.Player.RepairMe();
                    ScreenManager.Player.ChangeCredits(-repairTotalPrice);
                    SetMenuEntryText(ScreenManager.Player);
                }
            }
        }

        void ShipyardMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ShipyardScreen(ref textures, BTNS, ref picInfo),
                                         ControllingPlayer);
        }



        void WaypointMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Stores the planet the entry is showing, then advances index so the refreshed entry
            // offers the next one. With three planets the offers run 0, 1, 2, 0.
            ScreenManager.Player.WayPointName = Planets[index];
            ScreenManager.Player.WayPoint = Locations[index];

            // Steps through the planets in a cycle, wrapping from the last index back to 0, so the
            // entry then offers the next planet.
            if (index == Planets.GetUpperBound(0)) index = 0;
            else index++;
            // Turns on waypoint travel and raises the flag that shows the message taken from
            // Global.strings.
            ScreenManager.Player.GoingToWayPoint = true;
            DorvaBex.Program.message = Global.strings[1];
            DorvaBex.Program.drawMessage = true;
            SetMenuEntryText(ScreenManager.Player);
        }

        void CheapRetireMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Needs strictly more than 250000 credits. This handler deducts nothing; it records
            // the full balance as a high score before pushing the retire screen.
            if (ScreenManager.Player.Credits > 250000)
            {
                ScreenManager.Player.EndState = 2;

                HighScoreManager h = new HighScoreManager();
                h.AddScore(ScreenManager.Player.Name, ScreenManager.Player.Credits);
                h.Write();

                ScreenManager.AddScreen(new CheapRetireScreen(this.pausetheme, this.menutheme),
                                            this.ControllingPlayer);
            }
        }

        void ExpensiveRetireMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.Player.Credits > 1000000)
            {
                // Works like the cheaper option, with a 1000000 threshold and EndState 3.
                ScreenManager.Player.EndState = 3;

                HighScoreManager h = new HighScoreManager();
                h.AddScore(ScreenManager.Player.Name, ScreenManager.Player.Credits);
                h.Write();

                ScreenManager.AddScreen(new ExpensiveRetireScreen(this.pausetheme, this.menutheme),
                                            this.ControllingPlayer);

            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin();

            // Draws the credits label and the player's balance under the menu, at y 600 and 630.
            CenterText(strCredits, 600f, Color.White, false);
            CenterText(ScreenManager.Player.StrCredits, 630f, Color.LightGreen, false);

            ScreenManager.SpriteBatch.End();

        }
    }
}
