/*
 * Plays a sprite sheet once as a square quad turned toward the camera. The constructor derives the
 * sheet's grid from the texture and frame sizes, Update advances a clock and reports whether
 * frames remain, and Draw maps that clock to a cell, builds the quad and draws it with an effect
 * whose matrices and states the caller has already set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// A sprite sheet played once as a camera-facing quad (explosions, spawns, teleports).
    /// </summary>
    public class AnimSprite
    {
        Vector3 position;
        float radius;
        float viewOffset;
        Texture2D texture;
        int frameWidth, frameHeight;
        int columns, frameCount;
        float frameRate;
        float time;

        VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];

        public AnimSprite(AnimSpriteType type, Vector3 position, float radius, float viewOffset,
            Texture2D texture, int frameWidth, int frameHeight, float frameRate, DrawMode mode, int player)
        {
            this.position = position;
            this.radius = radius;
            this.viewOffset = viewOffset;
            this.texture = texture;
            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
            this.frameRate = frameRate;
            columns = Math.Max(1, texture.Width / frameWidth);
            // Cells are counted row by row: a 512 x 512 sheet of 128 x 128 frames gives 4 columns
            // and 16 frames, and pixels past the last whole cell are never used.
            frameCount = columns * Math.Max(1, texture.Height / frameHeight);
            for (int i = 0; i < 4; i++)
                vertices[i].Color = Color.White;
        }

        /// <summary>
        /// Advances the animation; returns false once the last frame has played.
        /// </summary>
        public bool Update(float elapsed)
        {
            time += elapsed;
            // At 20 frames a second with 16 frames, this turns false once time reaches 0.8 s.
            return (int)(time * frameRate) < frameCount;
        }

        /// <summary>
        /// Draws the current frame viewOffset nearer the camera, facing it.
        /// </summary>
        public void Draw(GraphicsDevice gd, BasicEffect effect, Vector3 cameraPosition, Vector3 viewUp)
        {
            // Clamping keeps a Draw made after the last frame inside the sheet.
            int frame = Math.Min((int)(time * frameRate), frameCount - 1);
            float u0 = (float)(frame % columns * frameWidth) / texture.Width;
            // With 4 columns, frame 5 is column 1, row 1.
            float v0 = (float)(frame / columns * frameHeight) / texture.Height;
            float u1 = u0 + (float)frameWidth / texture.Width;
            float v1 = v0 + (float)frameHeight / texture.Height;

            Vector3 toCamera = Vector3.Normalize(cameraPosition - position);
            Vector3 center = position + toCamera * viewOffset;
            // Right is perpendicular to viewUp and to the direction toward the camera, and is
            // scaled so that the quad spans 2 × radius.
            Vector3 right = Vector3.Normalize(Vector3.Cross(viewUp, toCamera)) * radius;
            Vector3 up = Vector3.Normalize(Vector3.Cross(toCamera, right)) * radius;

            // The order top-left, top-right, bottom-left, bottom-right lets the strip's two
            // triangles cover the square.
            vertices[0].Position = center - right + up;
            vertices[0].TextureCoordinate = new Vector2(u0, v0);
            vertices[1].Position = center + right + up;
            vertices[1].TextureCoordinate = new Vector2(u1, v0);
            vertices[2].Position = center - right - up;
            vertices[2].TextureCoordinate = new Vector2(u0, v1);
            vertices[3].Position = center + right - up;
            vertices[3].TextureCoordinate = new Vector2(u1, v1);

            effect.Texture = texture;
            effect.CurrentTechnique.Passes[0].Apply();
            gd.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
        }
    }
}
