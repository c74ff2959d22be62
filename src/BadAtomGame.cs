/*
 * Creates the game window and its shared managers, sizes the back buffer from the desktop mode or
 * from the option overrides, and queues the opening screens. The constructor builds the audio
 * manager first because the game manager takes it. It registers the screen and audio managers as
 * components so the framework updates and draws them. Fonts and game content wait for LoadContent,
 * when the graphics device exists. Draw clears to black before the components draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// The main game type: sets up the graphics device, the managers and the first screens.
    /// </summary>
    public class BadAtomGame : Microsoft.Xna.Framework.Game
    {
        public GraphicsDeviceManager graphics;
        ContentManager content;
        ScreenManager screenManager;
        GameManager gameManager;
        FontManager fontManager;
        AudioManager audioManager;

        public BadAtomGame()
        {
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            audioManager = new AudioManager(this);

            // Use the desktop resolution unless the options override it.
            int width = GameOptions.ResolutionOverride ? GameOptions.ResX : GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            int height = GameOptions.ResolutionOverride ? GameOptions.ResY : GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            // The game manager gets the same width and height that are given to the back buffer
            // below, so both work at one resolution.
            gameManager = new GameManager(audioManager, width, height);

            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            graphics.MinimumPixelShaderProfile = ShaderProfile.PS_2_A;
            graphics.MinimumVertexShaderProfile = ShaderProfile.VS_1_1;

            screenManager = new ScreenManager(this, gameManager);
            Components.Add(screenManager);
            Components.Add(audioManager);

            screenManager.AddScreen(new BackgroundScreen());
            screenManager.AddScreen(new MainMenuScreen());
            screenManager.AddScreen(new GamePadActivationScreen(gameManager));
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // This happens here and not in the constructor because graphics.GraphicsDevice is only
            // created once the framework initializes, after the constructor has run.
            fontManager = new FontManager(graphics.GraphicsDevice);
            fontManager.LoadContent(content);
            gameManager.LoadContent(graphics.GraphicsDevice, content);
            gameManager.PlayMusic("music_lvl1");
        }

        protected override void Draw(GameTime gameTime)
        {
            // The clear comes before base.Draw so that the screen manager and other components
            // draw on top of a black frame.
            graphics.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
