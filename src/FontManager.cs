using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// Owns one sprite font per FontType and a SpriteBatch for 2D text and textures.
    /// </summary>
    public class FontManager
    {
        private SpriteBatch spriteBatch;
        private SpriteFont[] fonts;
        private Rectangle screenRectangle;
        public Rectangle ScreenRectangle { get { return screenRectangle; } }

        // True between BeginText and EndText.
        private bool inText;
        // Blend state of the open batch, null while no batch is open.
        private BlendState currentBlend;

        public FontManager(GraphicsDevice gd)
        {
            spriteBatch = new SpriteBatch(gd);
            screenRectangle = gd.Viewport.Bounds;
        }

        /// <summary>
        /// Loads one sprite font for each FontType, named after it.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            string[] names = Enum.GetNames(typeof(FontType));
            fonts = new SpriteFont[names.Length];
            for (int i = 0; i < names.Length; i++)
                fonts[i] = content.Load<SpriteFont>("Content/fonts/" + names[i]);
        }

        public void BeginText()
        {
            inText = true;
            SetBlend(BlendState.AlphaBlend);
        }

        public void EndText()
        {
            inText = false;
            SetBlend(null);
        }

        /// <summary>
        /// Ends the open batch and begins one with the given blend state, unless it is already
        /// open. Null just ends the batch.
        /// </summary>
        private void SetBlend(BlendState blend)
        {
            if (blend == currentBlend)
                return;
            if (currentBlend != null)
                spriteBatch.End();
            currentBlend = blend;
            if (blend != null)
                spriteBatch.Begin(SpriteSortMode.Deferred, blend);
        }

        public void SetFontSpacing(FontType font, int spacing)
        {
            fonts[(int)font].Spacing = spacing;
        }

        /// <summary>
        /// Draws text; call between BeginText and EndText.
        /// </summary>
        public void DrawText(FontType font, string text, Vector2 position, Color color)
        {
            // Sprite fonts are premultiplied, so text uses the premultiplied blend.
            SetBlend(BlendState.AlphaBlend);
            spriteBatch.DrawString(fonts[(int)font], text, position, color);
        }

        /// <summary>
        /// Draws one line centred horizontally in ScreenRectangle at height y.
        /// </summary>
        public void DrawTextHorzCenter(FontType font, string text, float y, Color color)
        {
            float width = fonts[(int)font].MeasureString(text).X;
            DrawText(font, text, new Vector2(screenRectangle.X + (screenRectangle.Width - width) / 2, y), color);
        }

        /// <summary>
        /// Draws a texture with an XNA 3.1 blend mode, inside or outside BeginText/EndText.
        /// </summary>
        public void DrawTexture(Texture2D texture, Rectangle destination, Rectangle source, Color color, SpriteBlendMode mode)
        {
            // XNA's AlphaBlend was not premultiplied, so Color alpha fades need NonPremultiplied.
            if (mode == SpriteBlendMode.Additive)
                SetBlend(BlendState.Additive);
            else if (mode == SpriteBlendMode.AlphaBlend)
                SetBlend(BlendState.NonPremultiplied);
            else
                SetBlend(BlendState.Opaque);
            spriteBatch.Draw(texture, destination, source, color);
            if (!inText)
                SetBlend(null);
        }
    }
}
