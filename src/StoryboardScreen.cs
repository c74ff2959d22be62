/*
 * Screen that plays the storyboard for one level through StoryboardManager and then moves on. It
 * goes to gameplay for that level, or, when endGame is set, back to a background and the main
 * menu. Pause input stops the storyboard and asks whether to skip it. Accepting ends the
 * storyboard so the next active update takes the ending branch; cancelling resumes it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BadAtomXNA
{
    /// <summary>
    /// This file shows the storyboard before beginning the actual game.
    /// </summary>
    class StoryboardScreen : GameScreen
    {
        #region Fields

        private BadAtomGame game;
        private GameManager gameManager;
        private StoryboardManager storyboardManager;
        private int level;
        private bool endGame;

        #endregion

        #region Initialization

        /// <summary>
        /// level chooses the gameplay level loaded afterwards; endGame selects the main-menu path
        /// instead.
        /// </summary>
        public StoryboardScreen(int level, bool endGame)
        {
            this.level = level;
            this.endGame = endGame;
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // LevelNumber is set and sounds are stopped before the StoryboardManager is built and
            // its content loaded.
            game = this.ScreenManager.Game;
            gameManager = this.ScreenManager.GameManager;
            gameManager.LevelNumber = level;
            gameManager.StopSounds();
            this.storyboardManager = new StoryboardManager(gameManager);
            this.storyboardManager.LoadStoryboard(this.ScreenManager.Content,
                this.ScreenManager.FontManager.ScreenRectangle);
        }

        
        public override void UnloadContent()
        {
            storyboardManager.UnloadContent();
        }

        #endregion
        #region Update and Draw
        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Nothing is begun or advanced while the screen is inactive. The first active update
            // begins the storyboard, and once it has ended, loading of the next screen starts.
            if (IsActive)
            {
                if (!storyboardManager.Started)
                {
                    storyboardManager.BeginStoryboard();
                }
                else if (this.storyboardManager.HasEnded && !endGame)
                {
                    LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadGameplayScreen), true);
                }
                else if (this.storyboardManager.HasEnded && endGame)
                {
                    LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), false);
                }
                this.storyboardManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public override void HandleInput(MenuInputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // PauseGame covers Escape, Back and Start. The storyboard is paused before the prompt
            // is added so that it does not keep running behind it.
            if (input.PauseGame)
            {
                storyboardManager.Pause();
                MessageBoxScreen confirmSkipMessageBox = new MessageBoxScreen("Skip Storyboard?");

                confirmSkipMessageBox.Accepted += SkipMessageBoxAccepted;
                confirmSkipMessageBox.Cancelled += SkipMessageBoxCancelled;

                this.ScreenManager.AddScreen(confirmSkipMessageBox);
            }
        }
        
        public override void Draw(GameTime gameTime)
        {
            // Vibration is stopped on every draw while the storyboard is showing.
            gameManager.StopVibration();
            this.ScreenManager.FontManager.BeginText();
            storyboardManager.Draw(this.ScreenManager.FontManager);
            this.ScreenManager.FontManager.EndText();
        }

        private void LoadGameplayScreen(object sender, EventArgs e)
        {
            this.ScreenManager.AddScreen(new GameplayScreen(GameMode.SinglePlayer, level));
        }

        private void LoadMainMenuScreen(object sender, EventArgs e)
        {
            // The background is added before the main menu, so the menu is added on top of it.
            this.ScreenManager.AddScreen(new BackgroundScreen());
            this.ScreenManager.AddScreen(new MainMenuScreen());
        }

        private void SkipMessageBoxAccepted(object sender, EventArgs e)
        {
            storyboardManager.EndStoryboard();
        }

        private void SkipMessageBoxCancelled(object sender, EventArgs e)
        {
            storyboardManager.Resume();
        }

        #endregion
    }
}
