/*
 * Keeps the playing AnimSprites in a list, advances them each Update and drops any whose Update
 * returns false. Draw renders the rest with one BasicEffect, between ParticleManager's additive
 * begin and end states. LoadContent must run before Draw because it creates the effect, and
 * Dispose releases that effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// Owns the playing animated sprites, removes them when done and draws them additively.
    /// </summary>
    public class AnimSpriteManager : IDisposable
    {
        private List<AnimSprite> sprites = new List<AnimSprite>();
        private BasicEffect effect;

        public void Add(AnimSprite sprite)
        {
            sprites.Add(sprite);
        }

        public void Update(float elapsedTime)
        {
            // Walking backwards lets RemoveAt shift the later entries without skipping one.
            for (int i = sprites.Count - 1; i >= 0; i--)
            {
                if (!sprites[i].Update(elapsedTime))
                    sprites.RemoveAt(i);
            }
        }

        public void Draw(GraphicsDevice gd, Vector3 cameraPosition, Vector3 viewUp, Matrix viewProjection, int player, bool glow)
        {
            // When there is nothing to draw, the device states are left untouched.
            if (sprites.Count == 0)
                return;
            ParticleManager.BeginAdditive(gd, effect, viewProjection);
            foreach (AnimSprite sprite in sprites)
                sprite.Draw(gd, effect, cameraPosition, viewUp);
            ParticleManager.EndAdditive(gd);
        }

        public void LoadContent(GraphicsDevice gd, ContentManager content)
        {
            // CreateEffect returns the existing effect when there is one, so loading again does
            // not build another.
            effect = ParticleManager.CreateEffect(gd, effect);
        }

        /// <summary>
        /// Drops every sprite.
        /// </summary>
        public void UnloadContent()
        {
            sprites.Clear();
        }

        public void Dispose()
        {
            sprites.Clear();
            if (effect != null)
                effect.Dispose();
            effect = null;
        }
    }
}
