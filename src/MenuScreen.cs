using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections;

namespace BadAtomXNA
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Plain strings drawn by index; selectedEntry is an index into this list.
        /// </summary>
        List<string> menuEntries = new List<string>();
        int selectedEntry = 0;

        #endregion

        #region Properties


        /// <summary>
        /// Gets the list of menu entry strings, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<string> MenuEntries
        {
            get { return menuEntries; }
        }


        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen()
        {
            // Half a second each way; IsActive still allows input during the fade-in.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion


        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(MenuInputState input)
        {
            if (input.MenuUp)
            {
                // Moving up from the first entry wraps to the last, and down from the last wraps
                // to the first.
                selectedEntry--;
                ScreenManager.GameManager.PlaySound("menu_change");
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.MenuDown)
            {
                selectedEntry++;
                ScreenManager.GameManager.PlaySound("menu_change");
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // If select and cancel arrive in the same frame, only select is handled.
            if (input.MenuSelect)
            {
                ScreenManager.GameManager.PlaySound("menu_select");
                OnSelectEntry(selectedEntry);
             
            }
            else if (input.MenuCancel)
            {
                ScreenManager.GameManager.PlaySound("menu_cancel");
                OnCancel();
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected abstract void OnSelectEntry(int entryIndex);


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected abstract void OnCancel();


        #endregion


        #region Draw
        
        
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Called every draw, so vibration stays off while any menu is drawn.
            this.ScreenManager.GameManager.StopVibration();

            // make sure our entries are in the right place before we draw them
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The first entry sits 65% of the way down; X is recomputed per entry below.
            Vector2 position = new Vector2(viewport.Width * 0.5f, viewport.Height * 0.65f);
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Spritebatch begin
            this.ScreenManager.SpriteBatch.Begin();
 
            // Draw each menu entry in turn.            
            for (int i = 0; i < menuEntries.Count; i++)
            {
                Color color;
                float scale;

                if (IsActive &&  i == selectedEntry)
                {
                    double time = gameTime.TotalGameTime.TotalSeconds;

                    // Ranges 0 to 2, so the selected entry grows by up to 0.06 over the base
                    // scale, with a period of about 3.14 seconds.
                    float pulsate = (float)Math.Sin(time * 2) + 1;

                    color = Color.Red;
                    scale = 0.03f * pulsate + ScreenManager.MenuTextSizeFactor;
                }
                else
                {
                    color = Color.White;
                    scale = ScreenManager.MenuTextSizeFactor;
                }

                float MenuEntrySize = ScreenManager.Font.MeasureString(menuEntries[i]).X * scale;

                // Each entry is centred using its own width at its own scale, so the pulsing entry
                // stays centred as it grows.
                position.X = ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth * 0.5f - MenuEntrySize * 0.5f;           // center text

                // Fade text out during transition
                color = new Color(color.R, color.G, color.B, TransitionAlpha);

                // Draw text, centered on the middle of each line.                

                Vector2 origin = new Vector2(0, ScreenManager.Font.LineSpacing / 2);

                // Use the font system
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, menuEntries[i], position, color, 0, origin, scale, SpriteEffects.None, 0);


                // Advances by the base scale, not the pulsing one, so rows do not shift while the
                // selection pulses.
                position.Y += (ScreenManager.Font.LineSpacing * ScreenManager.MenuTextSizeFactor);
            }

            ScreenManager.SpriteBatch.End();



        }


        #endregion
    }
}
