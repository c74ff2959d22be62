/*
 * Holds one particle's state as three public, mutable fields (a position, a velocity and a
 * two-component random value), all set straight from the constructor's arguments.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace BadAtomXNA
{
    public class Particle
    {
        public Vector3 position;
        public Vector3 velocity;
        /// <summary>
        /// Kept next to the motion state; nothing in this class reads or changes it after
        /// construction.
        /// </summary>
        public Vector2 random;

        public Particle(Vector3 position, Vector3 velocity, Vector2 random)
        {
            this.position = position;
            this.velocity = velocity;
            this.random = random;

        }
    }
}
