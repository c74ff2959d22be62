/*
 * Options menu with two toggling entries, gamma and music, plus Back. Update rewrites the entry
 * text from static state every frame, so the values persist across instances of the screen.
 * Selecting an entry cycles or flips that state and applies it to the game manager.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using BadAtomXNA;

namespace BadAtomXNA
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// currentGamma indexes gammaSettings and is shared by all instances. It starts at Low, and
        /// this screen applies it only when the entry is selected.
        /// </summary>
        static string[] gammaSettings = { "Low", "Medium", "High" };
        static int currentGamma = 0;
        public static bool musicOn = true;
        GameManager gameManager;

        enum Ungulate
        {
            BactrianCamel,
            Dromedary,
            Llama,
        }

        public OptionsMenuScreen(GameManager gameManager) 
        {
            this.gameManager = gameManager;
            // Placeholders for the gamma and music entries, whose text Update fills. Indexes 0 and
            // 1 must stay in this order to match OnSelectEntry.
            MenuEntries.Add(string.Empty);
            MenuEntries.Add(string.Empty);
            MenuEntries.Add("Back");
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            MenuEntries[0] = "Gamma: " + gammaSettings[currentGamma];
            MenuEntries[1] = "Music: " + (musicOn ? "On" : "Off");
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            switch (entryIndex)
            {
                case 0:
                    // Cycles Low, Medium, High and then wraps, giving a byte level of 3, 18 or 33.
                    // For example, Medium gives 1*15+3 = 18, which is used for all three channels
                    // of the back-buffer color.
                    currentGamma = (currentGamma + 1) % gammaSettings.Length;
                    gameManager.BackBufferControl = (byte)(currentGamma * 15 + 3);
                    gameManager.BackBufferColor = new Color(gameManager.BackBufferControl, gameManager.BackBufferControl, gameManager.BackBufferControl);
                    break;
                case 1:
                    // The new state drives both the menu text and whether the music is resumed or
                    // paused.
                    musicOn = !musicOn;
                    if (musicOn) 
                    {
                        gameManager.audioManager.ResumeMusic();
                    }
                    else
                    {
                        gameManager.audioManager.PauseMusic();
                    }
                    break;
                case 2:
                    ExitScreen();
                    break;
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }
    }
}
