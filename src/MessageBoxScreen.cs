using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages over the screens beneath it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor; the usage text names the keys and buttons MenuInputState reads.
        /// </summary>
        public MessageBoxScreen(string message)
        {
            this.message = message + "\nA button, Start, Space, Enter = ok" +
                                     "\nB button, Back, Esc = cancel";

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(MenuInputState input)
        {
            if (input.MenuSelect)
            {
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Darkens the screens beneath and draws the message centred.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            float scale = ScreenManager.MenuTextSizeFactor;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 position = (viewportSize - font.MeasureString(message) * scale) / 2;

            // SpriteBatch blends premultiplied alpha, so the whole colour is scaled to fade.
            Color color = Color.White * (TransitionAlpha / 255f);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, position, color, 0, Vector2.Zero, scale,
                                   SpriteEffects.None, 0);
            spriteBatch.End();
        }


        #endregion
    }
}
