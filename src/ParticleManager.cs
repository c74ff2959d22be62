using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// Owns the live particle systems, updates them, drops finished ones and draws them
    /// additively.
    /// </summary>
    public class ParticleManager : IDisposable
    {
        private List<ParticleSystem> systems = new List<ParticleSystem>();
        private BasicEffect effect;

        public void Add(ParticleSystem ps)
        {
            systems.Add(ps);
        }

        public void Update(float elapsedTime)
        {
            for (int i = systems.Count - 1; i >= 0; i--)
            {
                systems[i].Update(elapsedTime);
                if (systems[i].IsFinished)
                    systems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Draws every system as camera-facing quads. The camera's right and up axes are the
        /// first two columns of viewProjection.
        /// </summary>
        public void Draw(GraphicsDevice gd, Matrix viewProjection)
        {
            Vector3 right = Vector3.Normalize(new Vector3(viewProjection.M11, viewProjection.M21, viewProjection.M31));
            Vector3 up = Vector3.Normalize(new Vector3(viewProjection.M12, viewProjection.M22, viewProjection.M32));

            BeginAdditive(gd, effect, viewProjection);
            foreach (ParticleSystem ps in systems)
                ps.Draw(gd, effect, right, up);
            EndAdditive(gd);
        }

        /// <summary>
        /// Sets the device up for additive, depth-read, textured and tinted quads in world space;
        /// AnimSpriteManager draws the same way.
        /// </summary>
        internal static void BeginAdditive(GraphicsDevice gd, BasicEffect effect, Matrix viewProjection)
        {
            effect.World = Matrix.Identity;
            effect.View = Matrix.Identity;
            effect.Projection = viewProjection;
            gd.BlendState = BlendState.Additive;
            gd.DepthStencilState = DepthStencilState.DepthRead;
            gd.RasterizerState = RasterizerState.CullNone;
            gd.SamplerStates[0] = SamplerState.LinearClamp;
        }

        /// <summary>
        /// Puts back the opaque, depth-tested states the models draw with.
        /// </summary>
        internal static void EndAdditive(GraphicsDevice gd)
        {
            gd.BlendState = BlendState.Opaque;
            gd.DepthStencilState = DepthStencilState.Default;
            gd.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        internal static BasicEffect CreateEffect(GraphicsDevice gd, BasicEffect effect)
        {
            if (effect == null)
            {
                effect = new BasicEffect(gd);
                effect.TextureEnabled = true;
                effect.VertexColorEnabled = true;
            }
            return effect;
        }

        public void LoadContent(GraphicsDevice gd, ContentManager content)
        {
            effect = CreateEffect(gd, effect);
        }

        /// <summary>
        /// Drops every system.
        /// </summary>
        public void UnloadContent()
        {
            systems.Clear();
        }

        public void Dispose()
        {
            systems.Clear();
            if (effect != null)
                effect.Dispose();
            effect = null;
        }
    }
}
