/*
 * A popup screen that shows a centred message on a gradient panel over a darkened background. A
 * menu-select press raises Accepted and then closes the screen. The optional usage text adds an
 * "OK" line and an A-button icon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    internal class PopupBoxScreen : GameScreen
    {
        private string message;
        private Texture2D gradientTexture;
        Texture2D xboxA, xboxB;
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        private bool drawBtns;
        private int lines;

        /// <summary>
        /// Defaults to showing the OK line and button icon.
        /// </summary>
        public PopupBoxScreen(string message, int lines) : this(message, lines, true) {}

        public PopupBoxScreen(string message, int lines, bool includeUsageText)
        {
            this.lines = lines;

            if (includeUsageText)
            {
                this.message = message + "\n    OK";
                drawBtns = true;
            }
            else
            {
                this.message = message;
                drawBtns = false;
            }

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        public override void LoadContent()
        {
            ContentManager c = ScreenManager.Game.Content;
            xboxA = c.Load<Texture2D>("Buttons/xboxControllerButtonA");
            xboxB = c.Load<Texture2D>("Buttons/xboxControllerButtonB");
            gradientTexture = c.Load<Texture2D>("gradient");
        }


        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Only menu select is handled; Accepted is raised before ExitScreen, and playerIndex
            // tells which controller pressed.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // The screens behind are darkened up to two thirds as the transition completes.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2f / 3f);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The panel extends 32 pixels left and right and 16 above and below the text. Text 200
            // by 50 in an 800 by 600 viewport starts at (300,275), giving the panel
            // (268,259,264,82).
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            // Panel and text fade with TransitionAlpha; the icon is drawn in plain white, so it
            // does not fade.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            if (drawBtns)
                spriteBatch.Draw(xboxA, new Vector2(textPosition.X-3, textPosition.Y + lines * 39), null, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }
    }
}
