// Stand-in for the BoxCollider collision library the XNA game linked: only the box that Ship,
// EnemyShip and Powerup hold, and its point test.
using System;
using Microsoft.Xna.Framework;

namespace BoxCollider
{
    /// <summary>
    /// Base of the moving objects that carry a collision box.
    /// </summary>
    public class CollisionTreeElemDynamic
    {
        public CollisionBox box;
    }

    /// <summary>
    /// An axis-aligned box from min to max on every axis, in the owner's local space.
    /// </summary>
    public class CollisionBox : IDisposable
    {
        private float min;
        private float max;

        public CollisionBox(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// True when every coordinate of the point lies within min..max.
        /// </summary>
        public bool PointInside(Vector3 point)
        {
            return point.X >= min && point.X <= max &&
                   point.Y >= min && point.Y <= max &&
                   point.Z >= min && point.Z <= max;
        }

        public void Dispose()
        {
        }
    }
}
