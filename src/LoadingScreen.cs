using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        /// <summary>
        /// Set in Draw and read in Update, so the load runs on the first Update after a frame has
        /// been drawn with this screen alone.
        /// </summary>
        bool otherScreensAreGone;

        EventHandler<EventArgs> loadNextScreen;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen()
        {
            // Only the transition-on time is set, so the message can fade in while the old screens
            // fade out.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }    
        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager,EventHandler<EventArgs> loadNextScreen,bool loadingIsSlow)
        {
            // Every screen present is told to exit, including ones still transitioning. The
            // loading screen is added after the loop, so it is not told to exit itself.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            // Exiting screens leave over later frames as their transitions finish, so the screen
            // count falls gradually and is checked in Draw.
            LoadingScreen loadingScreen = new LoadingScreen();

            loadingScreen.loadingIsSlow = loadingIsSlow;
            loadingScreen.loadNextScreen = loadNextScreen;  
            screenManager.AddScreen(loadingScreen);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // This screen is removed before loadNextScreen runs, so the screen that the
                // callback adds does not sit beside the loading screen.
                ScreenManager.RemoveScreen(this);

                // loadNextScreen is called with no null check, so Load must always be given a
                // handler.
                loadNextScreen(this,EventArgs.Empty);
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // A count of 1 means this loading screen is the only screen left.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);


                const string message = "Loading...";

                // Center the text in the viewport.
                Vector2 textSize = ScreenManager.Font.MeasureString(message);
                // The text is drawn scaled, so its measured size is scaled before centring. For
                // example, a 1280x720 viewport, a 100x20 message and a factor of 2 give a position
                // of (540, 340).
                Vector2 position = (viewportSize - textSize*ScreenManager.MenuTextSizeFactor) / 2;

                // Draw the text.
                Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);

                spriteBatch.Begin();
                // The alpha comes from TransitionAlpha, so the message fades in with the screen.
                spriteBatch.DrawString(ScreenManager.Font, message, position,
                                       color,0,Vector2.Zero,ScreenManager.MenuTextSizeFactor, SpriteEffects.None, 0);
                spriteBatch.End();
            }
        }


        #endregion
    }
}
