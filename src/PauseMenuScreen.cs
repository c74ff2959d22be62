using System;

using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Initialization
        private GameManager gameManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(GameManager gameManager)
        {
            MenuEntries.Add("Resume Game");
            MenuEntries.Add("Settings");
            MenuEntries.Add("Quit Game");

            this.gameManager = gameManager;
            // Sounds pause as soon as the menu is built; resume and cancel resume them, and
            // quitting stops them.
            gameManager.PauseSounds();
            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            MessageBoxScreen confirmQuitMessageBox;
    

            // Cases must match the order the entries were added in the constructor.
            switch (entryIndex)
            {
                case 0:  //resume game

                    gameManager.ResumeSounds();
                    ExitScreen();
                
                
                    break;
                case 1:  //settings
                    // Options open on top; this menu stays underneath and is shown again when they
                    // close.
                    this.ScreenManager.AddScreen(new OptionsMenuScreen(this.ScreenManager.GameManager));
                    break;
                case 2:   // quit game

                    confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");


                    // Only acceptance is handled; declining just closes the box and leaves this
                    // menu up.
                    confirmQuitMessageBox.Accepted += QuitMessageBoxAccepted;
                    
                    this.ScreenManager.AddScreen(confirmQuitMessageBox);


                   break;
                default:
                    break;
                        
            }
        }

        protected override void OnCancel()
        {
            gameManager.ResumeSounds();
            ExitScreen();
        }

        #endregion


        #region Quit Game


        /// <summary>
        /// Event handler for when the quit confirmation is accepted.
        /// </summary>
        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {           
            // The main menu screens are added from the callback, not here.
            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), false );
        }


        /// <summary>
        /// When the loading screen is done, stop the sounds and add the main menu screens.
        /// </summary>
        void LoadMainMenuScreen(object sender, EventArgs e)
        {
            // Sounds were only paused, so they are stopped before returning to the main menu.
            gameManager.StopSounds();
            this.ScreenManager.AddScreen(new BackgroundScreen());
            this.ScreenManager.AddScreen(new MainMenuScreen());
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draw screens
        /// </summary>
        public override void Draw(GameTime gameTime)
    {
        // Darken down any other screens that were drawn beneath the popup.
        ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

        // Draw the menu.
        base.Draw(gameTime);
    }

        #endregion
    }
}
