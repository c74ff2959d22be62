/*
 * Drives a leaper that sits on a sphere of fixed radius around the origin and teleports to a new
 * random point on it every five seconds. Each jump spawns a flash effect at both the old and the
 * new spot and plays a positional teleport cue. Between jumps a spin timer climbs, which
 * GetSpinVelocity turns into a rising spin rate.
 */
using System;
using Microsoft.Xna.Framework;


namespace BadAtomXNA
{
    public class LeaperControl : IAudioEmitter
    {
        const float atomicDrag = 0.97f;
        GameManager gameManager;

        /// <summary>
        /// Seeded per instance, so each seed gives a repeatable sequence of jump points.
        /// </summary>
        protected Random RandomNumber;

        Vector3 RandomPosition = Vector3.Zero;
        public Vector3 Position
        {
            get { return position;  }
            set { position =  value; }
        }

        private Vector3 forward = Vector3.Forward;
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

	    private Vector3 up = Vector3.Up;
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }
	    private Vector3 right = Vector3.Right;
        public Vector3 Right
        {
            get { return right; }
            set { right = value; }
        }

        private Vector3 velocity = Vector3.Zero;
        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { this.velocity = value; }
        }


        Vector3 position = Vector3.Zero;
        float RandomGenReset = 5.0f;
        float SpinTimer = 0.0f;
        float sphereRadius;

        public LeaperControl(GameManager gameManager, int seed, float sphereRadius, Vector3 Position)
        {
            this.gameManager = gameManager;
            RandomNumber = new Random(seed);
            this.sphereRadius = sphereRadius;
            RandomPosition = Position;
            position = Position;
        }

        public void Update(float elapsedTime)
        {
            // Clamping at zero makes the equality test below exact. A countdown of 0.01 with a
            // 0.016-second frame lands on precisely 0 instead of going negative.
            RandomGenReset = MathHelper.Clamp(RandomGenReset- elapsedTime,0,10.0f);
            SpinTimer = MathHelper.Clamp(SpinTimer + elapsedTime, 0, 3.0f);
            if (RandomGenReset == 0)
            {
                // The first effect marks the point being left. After SetRandomPointOnSphere moves
                // position, the cue and the second effect use the new point, since this object is
                // the audio emitter.
                gameManager.AddAnimSprite(AnimSpriteType.Missile, position, 140.0f, 80.0f, 30.0f, DrawMode.Additive, 0);
                RandomGenReset = 5.0f;
                SpinTimer = 0.0f;
                SetRandomPointOnSphere();
                gameManager.audioManager.Play3DCue("leaper_teleport", this);
                gameManager.AddAnimSprite(AnimSpriteType.Missile, position, 140.0f, 80.0f, 30.0f, DrawMode.Additive, 0);
            }
        }

        /// <summary>
        /// SpinTimer is reset on each jump and capped at 3. This value therefore ramps from 0 to 15
        /// over the three seconds after a jump and stays at 15 until the next jump.
        /// </summary>
        public float GetSpinVelocity()
        {
            return SpinTimer * 5.0f;
        }

        protected void SetRandomPointOnSphere()
        {
            // Integer components in -100..99 are normalized to a direction and then scaled, so the
            // point lies on the sphere surface.
            RandomPosition.X = RandomNumber.Next(-100, 100);
            RandomPosition.Y = RandomNumber.Next(-100, 100);
            RandomPosition.Z = RandomNumber.Next(-100, 100);
            RandomPosition.Normalize();
            RandomPosition *= sphereRadius;

            position = RandomPosition;
        }

        /// <summary>
        /// Builds its own Random from the seed, so equal arguments give the same point. The length
        /// is spread uniformly between minRadius and maxRadius; for example, NextDouble 0.5 with
        /// radii 10 and 30 gives 20.
        /// </summary>
        public static Vector3 GetRandomPointInSphere(float minRadius, float maxRadius, int seed)
        {
            Random rand = new Random(seed);

            Vector3 Result = new Vector3(rand.Next(-100, 100), rand.Next(-100, 100), rand.Next(-100, 100));
            Result.Normalize();
            Result *= (float)rand.NextDouble() * (maxRadius - minRadius) + minRadius;

            return Result;
        }
    }
}
