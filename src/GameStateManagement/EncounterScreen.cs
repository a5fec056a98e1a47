using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DorvaBex;
using DorvaBex.Objects;
namespace GameStateManagement
{
    class EncounterScreen : MenuScreen
    {
        //Menu entries for this screen
        MenuEntry attackMenuEntry;
        MenuEntry fleeMenuEntry;
        MenuEntry surrenderMenuEntry;
        Entity player, enemy;
        MobManager mobManager;
        /// <summary>
        /// Not used here except to pass it on unchanged to CombatScreen.
        /// </summary>
        int mobToRemove;
        /// <summary>
        /// Cleared by every menu choice so the ships stop turning once the player has chosen.
        /// </summary>
        bool updateRot = true;
        /// <summary>
        /// Constructor.
        /// </summary>
        public EncounterScreen(Entity s, Entity e, MobManager m, int attackingMob) : base("You have encountered a " + e.Faction + " " + e.Name + "!")
        {
            //Create the entries for this screen
            attackMenuEntry = new MenuEntry(string.Empty);
            fleeMenuEntry = new MenuEntry(string.Empty);
            surrenderMenuEntry = new MenuEntry(string.Empty);
            SetMenuEntryText();
            mobToRemove = attackingMob;

            isMainMenu = true; //For screen orientation

            //Hook up the event handlers
            attackMenuEntry.Selected += AttackMenuEntrySelected;
            fleeMenuEntry.Selected += FleeMenuEntrySelected;
            surrenderMenuEntry.Selected += SurrenderMenuEntrySelected;

            // Add order sets the on-screen order: Attack, Flee, Surrender.
            MenuEntries.Add(attackMenuEntry);
            MenuEntries.Add(fleeMenuEntry);
            MenuEntries.Add(surrenderMenuEntry);
            //Add these entities to the private variables for use in other methods
            player = s;
            enemy = e;
            mobManager = m;
        }

        private void SetMenuEntryText()
        {
            attackMenuEntry.Text = "Attack";
            fleeMenuEntry.Text = "Flee";
            surrenderMenuEntry.Text = "Surrender";
        }

        private void AttackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // open "are you sure?" message box
            const string message = "Are you sure you wish to attack?";

            MessageBoxScreen confirmAttackMessageBox = new MessageBoxScreen(message);

            confirmAttackMessageBox.Accepted += WarningMessageBoxAccepted;

            //Add the MessageBoxScreen to the screen manager
            this.ScreenManager.AddScreen(confirmAttackMessageBox, ControllingPlayer);


            updateRot = false; // Stop encounter screen images from rotating

            //Exit the encounter screen
            this.ExitScreen();

            SetMenuEntryText();
        }
        private void FleeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Next(1, 100) returns 1 to 99. The player must roll strictly higher, so ties count as
            // a failed escape. That is 4851 of 9801 pairs, about 49.5%.
            int randMob = DorvaBex.Program.Rand.Next(1, 100);
            int randPlayer = DorvaBex.Program.Rand.Next(1, 100);

            if (randPlayer > randMob) //player fled successfully
            {
                // A successful escape resets position, fuel and acceleration but leaves credits
                // untouched, as the popup text says.
                player.Pos = player.SpawnPos;
                player.CurrentFuel = player.MaxFuel;
                player.Acceleration = 0;

                player.GoingToWayPoint = false;

                PopupBoxScreen pbsPlFlee = new PopupBoxScreen("You escaped from the " + enemy.Faction + " " + enemy.Name + "!" +
                                                 Environment.NewLine + "Nothing on your ship has changed.", 2);

                this.ScreenManager.AddScreen(pbsPlFlee, ControllingPlayer);

                updateRot = false;

                //Exit the encounter screen
                this.ExitScreen();
            }
            else //mob got a parting shot in and the escape hasn't succeeded, combat screen it is!
            {
                PopupBoxScreen pbsPlCannotFlee = new PopupBoxScreen("You were unable to escape! Be ready for a fight!", 1);

                // Combat starts only after this popup is accepted. It uses the same handler as the
                // attack confirmation.
                pbsPlCannotFlee.Accepted += WarningMessageBoxAccepted;

                //Add the message box to the ScreenMaager
                this.ScreenManager.AddScreen(pbsPlCannotFlee, ControllingPlayer);

                updateRot = false;

                //Exit the encounter screen
                this.ExitScreen();

                SetMenuEntryText();
            }
            SetMenuEntryText();
        }
        // Called if the player clicks ok on the "are you sure?" message
        // Load the CombatScreening
        void WarningMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Shared by the attack confirmation and the failed flee, so both paths open the same
            // combat with the same mob index.
            this.ScreenManager.AddScreen(new CombatScreen(player, enemy, mobManager, mobToRemove), ControllingPlayer);
        }
        public override void Draw(GameTime gameTime)
        {
            // The menu is drawn first so the ships and the centre texture appear on top of it.
            base.Draw(gameTime);
            //Need to load these here because the UnloadContent resets them to null
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            player.Draw(ref spriteBatch, new Vector2(300, 400));
            enemy.Draw(ref spriteBatch, new Vector2(900, 400));
            spriteBatch.Draw(vsTexture, new Vector2(640, 414), null, Color.White, 0, new Vector2(75, 75), 1, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (updateRot)
            {
                // Opposite signs turn the two ships in opposite directions. The step is per Update
                // call, so turning speed follows the update rate.
                player.Rotate(0.010f);
                enemy.Rotate(-0.010F);
            }
        }

        private void SurrenderMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            player.Pos = player.SpawnPos;
            // A quarter of the credits, truncated toward zero: 1000 credits loses 250, and 10
            // credits loses 2 rather than 2.5. Unlike fleeing, surrender does not refill fuel.
            player.ChangeCredits(-(int)(Math.Abs(player.Credits) * 0.25)); //Lose a certain percentage of the player's credits when choosing to surrender
            player.Acceleration = 0;

            PopupBoxScreen pbsPlSurrender = new PopupBoxScreen("You surrendered to the " + enemy.Faction + " " + enemy.Name + "!" +
                                              Environment.NewLine + "They took some of your credits and your cargo, but you survived.", 2);

            this.ScreenManager.AddScreen(pbsPlSurrender, ControllingPlayer);

            updateRot = false;

            //Exit the encounter screen
            this.ExitScreen();
        }
    }
}
