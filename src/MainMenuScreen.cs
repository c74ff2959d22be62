using System;
using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
        {
            // The entry order must match the case indices in OnSelectEntry.
            MenuEntries.Add("Tutorial + Episode 1");
            MenuEntries.Add("Play Episode 1");
            MenuEntries.Add("Settings");
            MenuEntries.Add("Quit");
            MenuEntries.Add("Level Editor");
        }



        #endregion
        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            // Both play options load the same storyboard for level 1; they differ only in the
            // restart time set on the game manager.
            switch (entryIndex)
            {
                case 0:
                    this.ScreenManager.GameManager.RestartTime = GameOptions.InitRestartTime;
                    LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadStoryboardScreen), true);
                    break;
                case 1:
                    this.ScreenManager.GameManager.RestartTime = GameOptions.NoTutorialStartTime;
                    LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadStoryboardScreen), true);
                    break;
                case 2:
                    this.ScreenManager.AddScreen(new OptionsMenuScreen(this.ScreenManager.GameManager));
                    break;
                // Quit goes through the same confirmation as cancelling the menu.
                case 3:
                    OnCancel();
                    break;
                case 4:
                    // The editor's test quark spawns at time 1, which must not be before the restart time.
                    this.ScreenManager.GameManager.RestartTime = GameOptions.InitRestartTime;
                    LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(LoadCreationScreen), true);
                    break;
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        protected override void OnCancel()
        {
             // Exit happens only when the message box is accepted; cancelling just closes it.
             MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Exit Bad Atom?");
             confirmExitMessageBox.Accepted += ExitMessageBoxAccepted;

            this.ScreenManager.AddScreen(confirmExitMessageBox);
        }

        private void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            this.ScreenManager.Game.Exit();
        }

        private void LoadGameplayScreen(object sender, EventArgs e)
        {
            this.ScreenManager.AddScreen(new GameplayScreen(GameMode.SinglePlayer, 1));
        }

        private void LoadCreationScreen(object sender, EventArgs e)
        {
            this.ScreenManager.AddScreen(new GameplayScreen(GameMode.LevelCreation, 1));
        }

        private void LoadStoryboardScreen(object sender, EventArgs e)
        {
            this.ScreenManager.AddScreen(new StoryboardScreen(1, false));
        } 

        #endregion

    }
}
