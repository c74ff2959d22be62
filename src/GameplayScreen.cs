/*
 * Runs one play session. On load it binds itself into the shared GameManager, gives it the level
 * and mode, starts the music and loads the bloom and game content. Each frame in which the screen
 * is active, it advances the GameManager by the elapsed seconds. The public flags resetting and
 * gameOver start a countdown from LevelSwitchDelay. When that runs out, resetting rebuilds a
 * GameplayScreen at the manager's current level, while gameOver sets level 100 and loads a
 * storyboard. Both go through LoadingScreen. Draw renders the 3D scene, applies bloom, then draws
 * the 2D text.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace BadAtomXNA
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        BadAtomGame game;
        GameManager gameManager;

        GameMode Mode;
        //level to start at.
        int level = 0;

        #region Initialization

        /// <summary>
        /// Seconds left before a reload or game-over switch; it only counts down while one of the
        /// flags is set. With LevelSwitchDelay at 2.0 and 60 frames per second, each frame takes
        /// off about 0.0167, so the switch fires after roughly 120 frames.
        /// </summary>
        double levelDelay;

        public GameplayScreen(GameMode Mode, int level)
        {
            this.Mode = Mode;
            this.level = level;

            levelDelay = GameOptions.LevelSwitchDelay;
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            this.game = ScreenManager.Game;
            this.gameManager = ScreenManager.GameManager;
            gameManager.LevelNumber = level;
            gameManager.gameplayScreen = this;
            // Bloom is only created here, so UnloadContent and Draw rely on LoadContent having run
            // first.
            Bloom = new BloomComponent(game);
            gameManager.GameMode = Mode;
            gameManager.GameManagerTime = gameManager.RestartTime;
            gameManager.audioManager.SetMusicVolume(0.4f);
            gameManager.PlayMusic("music_lvl1");
            if (!OptionsMenuScreen.musicOn)
                gameManager.audioManager.PauseMusic();
            Bloom.LoadContent();
            gameManager.LoadContent(ScreenManager.GraphicsDevice, ScreenManager.Content);
            gameManager.LoadFiles(ScreenManager.Content);
        }

        #endregion
        public override void UnloadContent()
        {
            Bloom.UnloadContent();
            gameManager.UnloadContent();
            gameManager.UnloadFiles();
        }
        public bool resetting;
        public bool gameOver;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                gameManager.Update((float)(gameTime.ElapsedGameTime.TotalSeconds));

                // Resetting is checked before gameOver, so if both are set the reset wins and the
                // game-over countdown does not run.
                if (resetting)
                {
                    levelDelay -= gameTime.ElapsedGameTime.TotalSeconds;

                    if (levelDelay < 0)
                    {
                        // Copies the level the manager has reached, so LoadGameplayScreen restarts
                        // there and not at the level this screen was built with.
                        level = gameManager.LevelNumber;

                        // Load exits every current screen, including this one. Passing false means
                        // no loading text is shown, and the return ends this frame's update.
                        LoadingScreen.Load(ScreenManager,new EventHandler<EventArgs>(LoadGameplayScreen), false);
                        return;
                    }

                }
                else if (gameOver)
                {
                    levelDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (levelDelay < 0)
                    {
                        // The same 100 is passed to the StoryboardScreen built in
                        // LoadStoryboardScreen.
                        gameManager.LevelNumber = 100;

                        LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadStoryboardScreen), true);
                    }
                }

            }
        }
        void LoadStoryboardScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new StoryboardScreen(100, true));
        }
        void LoadGameplayScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new GameplayScreen(GameMode.SinglePlayer, level));
            gameManager.narrativeManager.SetMessage(5, "Checkpoint Loaded.");
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(MenuInputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(gameManager));
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice gd = ScreenManager.GraphicsDevice;
            // Order matters: the 3D scene is drawn first so bloom has an image to work on, and the
            // 2D text comes after bloom so it sits on top of the processed frame.
            gameManager.Draw3D(gd);
            //send scene to bloom

            Bloom.Draw(gameTime);

            ScreenManager.FontManager.BeginText();
            gameManager.Draw2D(ScreenManager.FontManager, (float)(gameTime.ElapsedGameTime.TotalSeconds));
            ScreenManager.FontManager.EndText();

        }
        BloomComponent Bloom;

    }
}
