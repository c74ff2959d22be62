/*
 * Keeps a list of game screens, the last being the topmost, and drives their loading, updating and
 * drawing as a drawable game component. Each Update reads menu input once and copies the list. It
 * then walks the copy from top to bottom, handing input to the first live screen and marking lower
 * screens as covered once a non-popup screen is passed. Draw walks bottom to top and skips hidden
 * screens. AddScreen and RemoveScreen load or unload a screen's content only while a graphics
 * device exists, and LoadContent catches up on screens added before that.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Looked up in the constructor and checked later to decide whether a screen's content can
        /// be loaded or unloaded right away.
        /// </summary>
        private IGraphicsDeviceService graphicsDeviceService;

        private BadAtomGame game;
        public BadAtomGame Game { get { return game; } set { game = value; } }
        public new GraphicsDevice GraphicsDevice { get { return base.GraphicsDevice; } }


        private GameManager gameManager;
        public GameManager GameManager { get { return gameManager; } }
        private FontManager fontManager;
        public FontManager FontManager { get { return fontManager; } }
        private ContentManager content;
        public ContentManager Content { get { return content; } }
        private SpriteBatch spriteBatch;
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        /// <summary>
        /// The factor scales menu text against a 650-pixel-high viewport, so 650 gives 1.0, 1300
        /// gives 2.0 and 480 gives about 0.74.
        /// </summary>
        public float MenuTextSizeFactor { get { return GraphicsDevice.Viewport.Height / 650.0f; } }
        private SpriteFont font;
        public SpriteFont Font { get { return font; } }
        private Texture2D blankTexture;
      
        bool traceEnabled;
        public bool TraceEnabled { get { return traceEnabled; } set { traceEnabled = value; } }

        /// <summary>
        /// Order matters: index 0 is the bottom screen and the last entry is the top one.
        /// </summary>
        private List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Update walks this copy so screens can add or remove screens mid-frame, and RemoveScreen
        /// also strips a screen from it so it is not updated later in the same frame.
        /// </summary>
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        private MenuInputState input = new MenuInputState();
      

        public ScreenManager(BadAtomGame game, GameManager gameManager)
            : base(game)
        {
            this.Game = game;
            this.gameManager = gameManager;
            // Every asset loaded through this manager is released together by UnloadContent.
            content = new ContentManager(game.Services);
            graphicsDeviceService = (IGraphicsDeviceService)
                game.Services.GetService(typeof(IGraphicsDeviceService));
            if (graphicsDeviceService == null)
            {
                throw new InvalidOperationException("No graphics device service.");
            }
        }

  
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            blankTexture = content.Load<Texture2D>("Content/menu_graphics/blank");
            fontManager = new FontManager(GraphicsDevice);

            // Screens taller than 600 pixels get the full-size menu font and smaller ones the
            // small font.
            if (FontManager.ScreenRectangle.Height > 600) 
                font = content.Load<SpriteFont>("Content/fonts/menufont");
            else
                font = content.Load<SpriteFont>("Content/fonts/menufont_small");
                
            // Screens added before the device was ready had their loading skipped in AddScreen, so
            // they load here.
            foreach (GameScreen screen in screens)
                screen.LoadContent();

            fontManager.LoadContent(content);

            gameManager.LoadContent(GraphicsDevice, content);
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Shared assets are dropped before each screen gets its own unload call.
            content.Unload();

            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

 
        public override void Update(GameTime gameTime)
        {
            // An update that finds the current pad disconnected, with no activation screen up yet,
            // switches to player one's pad and pushes one.
            if (InputManager.GetInstance().CurrentPadState.IsConnected == false && !screens.Exists(screen => screen is GamePadActivationScreen))
            {                
                InputManager.GetInstance().SetActiveGamePad(PlayerIndex.One);
                AddScreen(new GamePadActivationScreen(gameManager));
            }

            input.Update();

         
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive, focus counts as taken from the start, so no
            // screen receives input.
            bool otherScreenHasFocus = !game.IsActive;
            bool coveredByOtherScreen = false;
            GameScreen screenToUpdate;
            // With Gameplay under a popup PauseMenu, the pause menu is updated first with no focus
            // taken and no cover, and it takes input. Because it is a popup, Gameplay is then
            // updated with focus taken but not covered.
            while (screensToUpdate.Count > 0)
            {
                screenToUpdate = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);
                 screenToUpdate.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens in any other state neither take input nor cover the screens below them.
                if (screenToUpdate.ScreenState == ScreenState.TransitionOn || screenToUpdate.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screenToUpdate.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    if (!screenToUpdate.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            if (traceEnabled)
            TraceScreens();
        }


        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            // The names are listed bottom to top, separated by commas.
            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// Replaces the manager made in LoadContent; the new one is not loaded here.
        /// </summary>
        public void SetFontManager(FontManager fontManager)
        {
            this.fontManager = fontManager;
        }

 
        public override void Draw(GameTime gameTime)
        {
            // Drawing bottom to top leaves the topmost screen painted over the rest.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

   
        public void AddScreen(GameScreen screen)
        {
            // The manager is set before LoadContent so the screen can reach shared resources while
            // loading.
            screen.ScreenManager = this;

            if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

     
        /// <summary>
        /// UnloadContent is still called on a screen that is not in the list; List.Remove then
        /// leaves the lists unchanged.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

    
        public GameScreen[] GetScreens()
        {
            // Returns a copy, so callers can iterate it while screens are added or removed.
            return screens.ToArray();
        }

     
        /// <summary>
        /// Alpha is meant as 0..255, where 255 gives solid black. This opens its own Begin/End on
        /// the shared SpriteBatch, so it must be called outside any batch already begun on it.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            spriteBatch.End();
        }
    }
}
