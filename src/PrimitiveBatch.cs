using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// Collects coloured vertices between Begin and End and draws them as one batch of
    /// primitives, used for the editor's debugging lines.
    /// </summary>
    public class PrimitiveBatch
    {
        #region Fields

        GraphicsDevice device;
        BasicEffect effect;
        VertexPositionColor[] vertices = new VertexPositionColor[64];
        int count;
        PrimitiveType primitiveType;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrimitiveBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
            effect = new BasicEffect(graphicsDevice);
            effect.VertexColorEnabled = true;
        }

        /// <summary>
        /// Starts a batch of the given primitive type, seen through the given camera.
        /// </summary>
        public void Begin(PrimitiveType primitiveType, Matrix projection, Matrix view)
        {
            this.primitiveType = primitiveType;
            effect.Projection = projection;
            effect.View = view;
            count = 0;
        }

        /// <summary>
        /// Adds a vertex to the batch.
        /// </summary>
        public void AddVertex(Vector3 position, Color color)
        {
            if (count == vertices.Length)
                Array.Resize(ref vertices, count * 2);

            vertices[count++] = new VertexPositionColor(position, color);
        }

        /// <summary>
        /// Draws the vertices added since Begin; a trailing incomplete primitive is left out.
        /// </summary>
        public void End()
        {
            int primitiveCount;
            switch (primitiveType)
            {
                case PrimitiveType.LineList: primitiveCount = count / 2; break;
                case PrimitiveType.LineStrip: primitiveCount = count - 1; break;
                case PrimitiveType.TriangleList: primitiveCount = count / 3; break;
                default: primitiveCount = count - 2; break;
            }

            if (primitiveCount > 0)
            {
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawUserPrimitives(primitiveType, vertices, 0, primitiveCount);
            }
            count = 0;
        }
    }
}
