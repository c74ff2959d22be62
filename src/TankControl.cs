/*
 * Moves a tank over a sphere, pulled toward the player. Update accumulates velocity, and
 * GetPosition applies it and projects the result back onto the sphere. Each frame therefore needs
 * Update followed by a single GetPosition.
 */
using System;
using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    public class TankControl
    {
        const float atomicDrag = 0.95f;
        GameManager gameManager;

        float sphereRadius;

        Vector3 acceleration = Vector3.Zero;
        Vector3 velocity = Vector3.Zero;
        Vector3 position = Vector3.Zero;
        Vector3 AccelOffsetVec = new Vector3(3);

        public TankControl(int seed, float sphereRadius, Vector3 Position, GameManager gameManager)
        {
            this.sphereRadius = sphereRadius;
            position = Position;
            this.gameManager = gameManager;
        }

        public void Update(float elapsedTime)
        {
            CalculateVelocity(elapsedTime);
        }

        protected void CalculateVelocity(float elapsedTime)
        {
            // The pull is proportional to the gap to the player, plus a constant (3,3,3) bias. The
            // 0.95 drag applies once per call, whatever elapsedTime is.
            acceleration = (GameOptions.TankAccelerationFactor * (gameManager.Player.Position - position)) + AccelOffsetVec;

            velocity += acceleration * elapsedTime;
            velocity *= atomicDrag;
        }

        public Vector3 GetPosition(float elapsedTime)
        {
            position += velocity * elapsedTime;
            // Normalizing and then scaling keeps the tank exactly sphereRadius from the origin.
            position.Normalize();
            position *= sphereRadius;

            return position;
        }


    }
}
