/*
 * Menu screen that waits for someone to claim a controller. It pauses game sounds when constructed
 * and draws a Y-button image centred over a darkened background. On each input pass it polls pads
 * One to Four directly. The first pad found with Y held becomes the active pad in InputManager,
 * after which sounds resume and the screen exits.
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
    /// This file is a screen for GamePad activation.
    /// </summary>
    class GamePadActivationScreen : MenuScreen
    {
        #region Fields
        private GameManager gameManager;
        private ContentManager content;
        private Texture2D Button;
        private Viewport viewport = new Viewport();
        private Rectangle textureRect;
        private Rectangle textureDest;
        #endregion

        #region Initialization
        public GamePadActivationScreen(GameManager gameManager)
        {
            MenuEntries.Add("Press Y to Activate Game Pad");
            this.gameManager = gameManager;
            this.gameManager.PauseSounds();
        }

        #region Load and Unload
        /// <summary>
        /// The ContentManager is created once and reused if content is loaded again. The
        /// destination rectangle scales the button by MenuTextSizeFactor and centres it on HRES by
        /// VRES; e.g. a 64-pixel-wide button at factor 1.5 on a 1280 width is 96 wide, at x = (1280
        /// - 96) / 2 = 592.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(this.ScreenManager.Game.Services);

            Button = content.Load<Texture2D>("Content/menu_graphics/xboxControllerButtonY");
            viewport = this.ScreenManager.GraphicsDevice.Viewport;

            textureRect = new Rectangle(0, 0, Button.Width, Button.Height);
            textureDest = new Rectangle((gameManager.HRES - (int)(Button.Width * this.ScreenManager.MenuTextSizeFactor)) / 2,
                (gameManager.VRES - (int)(Button.Height * this.ScreenManager.MenuTextSizeFactor)) / 2,
                (int)(Button.Width * this.ScreenManager.MenuTextSizeFactor),
                (int)(Button.Height * this.ScreenManager.MenuTextSizeFactor));
        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion
		#endregion

		#region Handle Input
		/// <summary>
		/// Event handler for when the Play Game menu entry is selected.
		/// </summary>
		protected override void OnSelectEntry(int entryIndex)
		{
			switch (entryIndex)
			{
				case 0: this.ScreenManager.AddScreen(new MainMenuScreen());
					break;
				default:
					break;
			}
		}

		protected override void OnCancel()
		{
		}
		#endregion

		#region Update and Draw
		/// <summary>
		/// Reads GamePad.GetState for every index instead of using the MenuInputState argument,
		/// because MenuInputState only reads InputManager's current pad, which has not been chosen
		/// yet. Pads are checked in index order, so if several hold Y the lowest index wins. A held
		/// Y counts here, not only a new press.
		/// </summary>
		public override void HandleInput(MenuInputState input)
		{
			bool GamePadActivated = false;

			GamePadState check = GamePad.GetState(PlayerIndex.One);
			if (check.Buttons.Y == ButtonState.Pressed)
			{
				InputManager.GetInstance().SetActiveGamePad(PlayerIndex.One);
				GamePadActivated = true;
			}
			else
			{
				check = GamePad.GetState(PlayerIndex.Two);
				if (check.Buttons.Y == ButtonState.Pressed)
				{
					InputManager.GetInstance().SetActiveGamePad(PlayerIndex.Two);
					GamePadActivated = true;
				}
				else
				{
					check = GamePad.GetState(PlayerIndex.Three);
					if (check.Buttons.Y == ButtonState.Pressed)
					{
						InputManager.GetInstance().SetActiveGamePad(PlayerIndex.Three);
						GamePadActivated = true;
					}
					else
						if (GamePad.GetState(PlayerIndex.Four).Buttons.Y == ButtonState.Pressed)
						{
							InputManager.GetInstance().SetActiveGamePad(PlayerIndex.Four);
							GamePadActivated = true;
						}
				}
			}

			// Sounds paused in the constructor are resumed only here, once a pad has been
			// activated.
			if (GamePadActivated)
			{
				this.gameManager.ResumeSounds();
				ExitScreen();

			}
		}

		private void LoadMainMenuScreen(object sender, EventArgs e)
		{
			this.ScreenManager.AddScreen(new MainMenuScreen());
		}

		/// <summary>
		/// TransitionAlpha drives both the backdrop darkening, at two thirds of its value (255
		/// gives 170), and the button colour. With additive blending a darker colour adds less
		/// light, so the button fades along with the transition.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Fade the popup alpha during transitions
			byte fade = TransitionAlpha;

			// Darken down any other screens that were drawn beneath the popup
			ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

			// Draw the messge box text and textures, with button handling.
			ScreenManager.FontManager.DrawTexture(Button, textureDest, textureRect, new Color(fade, fade, fade), SpriteBlendMode.Additive);
			base.Draw(gameTime);
		}
		#endregion
    }
}
