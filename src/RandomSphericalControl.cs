/*
 * Moves a point over the surface of a sphere toward a random target point on the same sphere,
 * picking a new target every 2 seconds from a seeded Random, so the same seed repeats the same
 * path. Update advances the timer and the velocity. GetPosition then integrates that velocity and
 * projects the result back onto the sphere, so both are called each frame in that order.
 */
using System;
using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    /// <summary>
    /// This file controls movement w/ seed control using random numbers.
    /// </summary>
    public class RandomSphericalControl
    {
        private const float atomicDrag = 0.97f;
        private float sphereRadius;
        private float RandomGenReset = 2f;
        protected Random RandomNumber;
        private Vector3 RandomPosition = Vector3.Zero;
        private Vector3 acceleration = Vector3.Zero;
        private Vector3 velocity = Vector3.Zero;
        private Vector3 position = Vector3.Zero;

        public RandomSphericalControl(int seed, float sphereRadius, Vector3 Position)
        {
            RandomNumber = new Random(seed);
            this.sphereRadius = sphereRadius;
            position = Position;
            SetRandomPointOnSphere();
        }

        public void Update(float elapsedTime)
        {
            // The clamp stops the countdown at exactly zero so the equality test can fire; with
            // 0.5-second frames the timer goes 2, 1.5, 1, 0.5, 0, and then a new target is picked.
            RandomGenReset = MathHelper.Clamp(RandomGenReset - elapsedTime, 0f, 10f);
            if(RandomGenReset == 0f){
                RandomGenReset = 2f;
                SetRandomPointOnSphere();
            }
            CalculateVelocity(elapsedTime);
        }

        protected void CalculateVelocity(float elapsedTime)
        {
            // Acceleration is the vector to the target, so the pull grows with distance; the 0.97
            // drag is applied once per call rather than per second.
            acceleration = RandomPosition - position;
            velocity = velocity + acceleration * elapsedTime;
            velocity = velocity * atomicDrag;
        }

        public Vector3 GetPosition(float elapsedTime)
        {
            position = position + (velocity * elapsedTime);
            position.Normalize();
            position = position * sphereRadius;
            return position;
        }

        protected void SetRandomPointOnSphere()
        {
            // Next(-100, 100) gives integers from -100 to 99; the vector is then normalized and
            // scaled, so only its direction is random.
            RandomPosition.X = RandomNumber.Next(-100, 100);
            RandomPosition.Y = RandomNumber.Next(-100, 100);
            RandomPosition.Z = RandomNumber.Next(-100, 100);
            RandomPosition.Normalize();
            RandomPosition = RandomPosition * sphereRadius;
        }

        public static Vector3 GetRandomPointInSphere(float minRadius, float maxRadius, int seed)
        {
            Random random = new Random(seed);
            Vector3 randomPosition = new Vector3(random.Next(-100, 100),
                                                random.Next(-100, 100), random.Next(-100, 100));
            randomPosition.Normalize();
            // The length is uniform between minRadius and maxRadius, and a given seed always
            // yields the same point.
            randomPosition = randomPosition * ((float)random.NextDouble() * (maxRadius - minRadius) + minRadius);
            return randomPosition;
        }
    }
}
