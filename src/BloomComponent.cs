using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// Glow without shaders: reads the finished frame back, keeps its bright parts at 1/8 size,
    /// blurs them on the CPU and adds them back over the frame.
    /// </summary>
    public class BloomComponent
    {
        const int Scale = 8;
        const float Threshold = 0.25f;
        const float Intensity = 1.25f;
        const int BlurRadius = 2;

        Game game;
        SpriteBatch spriteBatch;
        Texture2D bloomTexture;
        uint[] frame;
        Vector3[] bright, blurred;
        Color[] bloom;
        int width, height, smallWidth, smallHeight;

        public BloomComponent(Game game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
            GraphicsDevice gd = game.GraphicsDevice;
            width = gd.PresentationParameters.BackBufferWidth;
            height = gd.PresentationParameters.BackBufferHeight;
            smallWidth = Math.Max(1, width / Scale);
            smallHeight = Math.Max(1, height / Scale);
            spriteBatch = new SpriteBatch(gd);
            bloomTexture = new Texture2D(gd, smallWidth, smallHeight);
            frame = new uint[width * height];
            bright = new Vector3[smallWidth * smallHeight];
            blurred = new Vector3[smallWidth * smallHeight];
            bloom = new Color[smallWidth * smallHeight];
        }

        public void UnloadContent()
        {
            if (bloomTexture != null)
                bloomTexture.Dispose();
            if (spriteBatch != null)
                spriteBatch.Dispose();
            bloomTexture = null;
            spriteBatch = null;
        }

        public void Draw(GameTime gameTime)
        {
            GraphicsDevice gd = game.GraphicsDevice;
            gd.GetBackBufferData(frame);

            // Average every other pixel of each Scale x Scale block (R is the low byte), then
            // keep what is above the threshold.
            float toUnit = 4f / (255f * Scale * Scale);
            for (int sy = 0; sy < smallHeight; sy++)
            {
                for (int sx = 0; sx < smallWidth; sx++)
                {
                    uint r = 0, g = 0, b = 0;
                    for (int y = sy * Scale; y < sy * Scale + Scale; y += 2)
                    {
                        int src = y * width + sx * Scale;
                        for (int x = 0; x < Scale; x += 2)
                        {
                            uint c = frame[src + x];
                            r += c & 0xFF;
                            g += (c >> 8) & 0xFF;
                            b += (c >> 16) & 0xFF;
                        }
                    }
                    Vector3 color = new Vector3(r, g, b) * toUnit;
                    bright[sy * smallWidth + sx] = Vector3.Max(Vector3.Zero, (color - new Vector3(Threshold)) / (1 - Threshold));
                }
            }

            Blur(bright, blurred, 1, smallWidth, smallHeight);
            Blur(blurred, bright, smallWidth, smallHeight, smallWidth);
            for (int i = 0; i < bloom.Length; i++)
                bloom[i] = new Color(bright[i] * Intensity);
            bloomTexture.SetData(bloom);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp,
                DepthStencilState.None, RasterizerState.CullNone);
            spriteBatch.Draw(bloomTexture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Box blur along one axis: step is the distance between neighbours, length the number
        /// of pixels along the axis and lines the count of such lines (each one pixel apart
        /// across the axis, or a whole row apart when blurring along x).
        /// </summary>
        static void Blur(Vector3[] src, Vector3[] dst, int step, int length, int lines)
        {
            int lineStep = step == 1 ? length : 1;
            for (int l = 0; l < lines; l++)
            {
                int start = l * lineStep;
                for (int i = 0; i < length; i++)
                {
                    Vector3 sum = Vector3.Zero;
                    int n = 0;
                    for (int k = Math.Max(0, i - BlurRadius); k <= Math.Min(length - 1, i + BlurRadius); k++)
                    {
                        sum += src[start + k * step];
                        n++;
                    }
                    dst[start + i * step] = sum / n;
                }
            }
        }
    }
}
