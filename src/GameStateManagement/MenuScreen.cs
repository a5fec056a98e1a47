using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Base of the menus: a title and a list of entries. Up and down move the selection, select
    /// raises the entry's Selected event and cancel calls OnCancel.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        protected string menuTitle;

        /// <summary>
        /// Main-menu style: the entries are centred in the lower half, below the screen's own
        /// art; otherwise they stand left under the title.
        /// </summary>
        protected bool isMainMenu = false;
        /// <summary>
        /// Above zero, the background art is drawn behind the menu, larger for a larger number.
        /// </summary>
        protected int planetNum = 0;
        protected string strCredits = "CREDITS:";

        protected Texture2D startupText, mainMenu, solar, backgroundTexture, vsTexture;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            startupText = content.Load<Texture2D>("startup");
            backgroundTexture = content.Load<Texture2D>("background");
            mainMenu = content.Load<Texture2D>("title");
            solar = content.Load<Texture2D>("subtitle");
            vsTexture = content.Load<Texture2D>("vs");
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);
        }

        /// <summary>
        /// Cancel leaves the menu unless a menu says otherwise.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets an entry's Selected event cancel the menu, as Back entries do.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(this, IsActive && i == selectedEntry, gameTime);
        }

        /// <summary>
        /// Draws msg centred on the screen at height y; a shadowed text gets a dark copy behind it.
        /// The caller's sprite batch must be begun.
        /// </summary>
        protected void CenterText(string msg, float y, Color color, bool shadow)
        {
            SpriteFont font = ScreenManager.Font;
            Vector2 position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width - font.MeasureString(msg).X) / 2, y);
            if (shadow)
                ScreenManager.SpriteBatch.DrawString(font, msg, position + new Vector2(2, 2), Color.Black * TransitionAlpha);
            ScreenManager.SpriteBatch.DrawString(font, msg, position, color * TransitionAlpha);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // While fading, the entries slide in from the side.
            float offset = (float)Math.Pow(TransitionPosition, 2) * 256;
            Vector2 position = isMainMenu ? new Vector2(0, 520) : new Vector2(100, 175);

            spriteBatch.Begin();

            if (planetNum > 0)
                spriteBatch.Draw(backgroundTexture, new Vector2(viewport.Width / 2, viewport.Height / 2), null,
                    Color.White * TransitionAlpha, 0, new Vector2(backgroundTexture.Width / 2, backgroundTexture.Height / 2),
                    planetNum, SpriteEffects.None, 0);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry entry = menuEntries[i];
                if (isMainMenu)
                    position.X = (viewport.Width - entry.GetWidth(this)) / 2;
                entry.Position = new Vector2(position.X - offset, position.Y);
                entry.Draw(this, IsActive && i == selectedEntry, gameTime);
                position.Y += entry.GetHeight(this);
            }

            CenterText(menuTitle, isMainMenu ? 260 : 80 - offset, Color.White, true);

            spriteBatch.End();
        }
    }
}
