using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
    /// <summary>
    /// A backdrop for menus and popups.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;
        Viewport viewport;
        Rectangle fullscreen;
        Rectangle textureRect;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        /// <summary>
        /// Loads all the content associated with the different screens.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only once and reused, so a second LoadContent call loads
            // through the same manager instead of replacing it.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services);
            }
            backgroundTexture = content.Load<Texture2D>("Content/menu_graphics/Title_1080");

            viewport = this.ScreenManager.GraphicsDevice.Viewport;
            // The target rectangle is taken from the viewport at load time, so a viewport change
            // after loading is not picked up.
            fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            textureRect = new Rectangle(0, 0, backgroundTexture.Width, backgroundTexture.Height);
            // is the screen narrower than widescreen (like 4:3)?
            float resolutionRatio = (float)fullscreen.Width / fullscreen.Height;
            // Below 1.5 the screen counts as narrower than widescreen. For 1024x768 the ratio is
            // 1.33, so idealHeight is 1024 * 9 / 16 = 576 and Y is (768 - 576) / 2 = 96, which
            // centers a widescreen band vertically.
            if (resolutionRatio < 1.5f)
            {
                // vertically center the background image
                int idealHeight = fullscreen.Width * 9 / 16;
                fullscreen.Y = (fullscreen.Height - idealHeight) / 2;
                fullscreen.Height = idealHeight;
            }
        }

        /// <summary>
        /// Unloads all the content loaded by this class.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the background screen. 
        /// </summary>
        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the backdrop from transitioning off
            // while menus sit on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // TransitionAlpha is used as a gray level. Under additive blending a darker color adds
            // less light, so at 0 the backdrop adds nothing.
            byte fade = TransitionAlpha;
            this.ScreenManager.FontManager.DrawTexture(backgroundTexture, 
                                                       fullscreen, 
                                                       textureRect, 
                                                       new Color(fade, fade, fade),
                                                       SpriteBlendMode.Additive);

        }

        #endregion

    }
}
