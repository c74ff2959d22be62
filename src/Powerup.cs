/*
 * Runs a collectible that drifts over a sphere just outside the player's starting distance and
 * trails particles in the colour of its type. Each Update moves it by integrated velocity,
 * projects it back onto the sphere, and sets the player's matching energy to 1 when the player
 * comes close. It then rebuilds a frame whose forward axis points at the origin and writes it into
 * the world matrix that the particles follow. The constructor must set gameManager before its
 * first Update, because that Update reads the player and the audio manager.
 */
using System;
using BoxCollider;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BadAtomXNA
{
    public class Powerup : CollisionTreeElemDynamic, IDisposable, IAudioEmitter
    {

        protected bool isAlive = true;
        private float atomicDrag = 0.98f;

        private GameManager gameManager;
        private ParticleSystem PowerupParticles;
        private PowerupType type;
        private System.Random random;

        private Vector3 position;
        private Vector3 forward;
        protected Vector3 up;
        private Vector3 right;
        private Vector3 velocity;
        private Matrix world;

        protected float spawnTime;

        public Vector3 Position { get { return position; } }
        public Vector3 Forward { get { return forward; } }
        public Vector3 Up { get { return up; } }
        public Vector3 Right { get { return right; } }
        public Vector3 Velocity { get { return velocity; } }
        public Matrix Transform { get { return world; } }

        /// <summary>
        /// Both flags need spawnTime to be exactly 0; Reset sets it to 5, so a freshly reset
        /// powerup reports neither until something zeroes it.
        /// </summary>
        public bool IsAlive { get { return isAlive && spawnTime == 0; } }
        public bool HasSpawned { get { return spawnTime == 0; } }

        public Powerup(GameManager gameManager, Vector3 InitPosition, PowerupType type, int seed)
            : base()
        {
            Reset(InitPosition);

            this.gameManager = gameManager;
            this.type = type;
            random = new System.Random(seed);

            switch (type)
            {
                case PowerupType.Negative:
                    // world still holds its default value here, since UpdateWorld has not run yet;
                    // the Update call below sets the real transform.
                    PowerupParticles = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, world);
                    break;

                case PowerupType.Positive:
                    PowerupParticles = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectileBlue, world);
                    break;
            }
            PowerupParticles.SetTotalTime(10000000000f);

            PowerupParticles.VelocityScale = 0.005f;

            // A single step with elapsed 1 builds the frame and gives the new powerup an initial
            // push before its first game frame.
            Update(1f);
            gameManager.audioManager.Play3DCue("beam", this);
        }

        public void Reset(Vector3 InitPosition)
        {
            position = InitPosition;
            velocity = Vector3.Zero;
            forward = Vector3.Forward;
            up = Vector3.Up;
            right = Vector3.Right;

            spawnTime = 5;
        }

        public void Update(float elapsed)
        {
            UpdatePosition(elapsed);
            UpdateParticles(elapsed);
            // Order matters: forward comes from the new position, right needs that forward and the
            // old up, up needs the new right, and UpdateWorld packs all four.
            UpdateDirection();
            UpdateRight();
            UpdateUp();
            UpdateWorld();
        }

        private void UpdatePosition(float elapsed)
        {
            // random.Next returns an integer from 0 to one less than powerupSpeedRnd, so the
            // upward push changes every frame but is never negative, while the sideways push is
            // fixed.
            Vector3 acceleration = right * GameOptions.powerupSpeed + up * random.Next(GameOptions.powerupSpeedRnd);
            velocity += acceleration * elapsed;
            // Drag is applied per call, not per second: at 0.98 the velocity loses about 2% every
            // frame whatever elapsed is.
            velocity *= atomicDrag;
            position += velocity * elapsed;
            // Normalizing and rescaling pins the powerup to a sphere 15 units larger than the
            // length of InitPlayerPosition; a length of 200 would give a radius of 215.
            position.Normalize();
            position *= (GameOptions.InitPlayerPosition.Length() + 15f);
        }

        private void UpdateDirection()
        {
            forward = new Vector3(-position.X, -position.Y, -position.Z);
            forward.Normalize();
        }

        private void UpdateRight()
        {
            right = Vector3.Cross(forward, up);
            right.Normalize();
        }

        private void UpdateUp()
        {
            up = Vector3.Cross(Right, forward);
            up.Normalize();
        }

        private void UpdateParticles(float elapsed)
        {
            PowerupParticles.Enabled = true;
            // The particles get the world matrix from the previous step, because UpdateWorld runs
            // after this in Update.
            PowerupParticles.SetTransform(world);

            if (Vector3.Distance(position, gameManager.Player.Position) < 35f)
            {
                gameManager.audioManager.Play3DCue("powerup", this);
                gameManager.AddAnimSprite(AnimSpriteType.Missile, position, 50f, 0f, 20f, DrawMode.AdditiveAndGlow,0);
                // Negating the position sends the powerup to the opposite point on the same
                // sphere, so (0, 0, 215) becomes (0, 0, -215). A burst is drawn at each end, and
                // the powerup is not removed.
                position = -position;
                gameManager.AddAnimSprite(AnimSpriteType.Missile, position, 50f, 0f, 20f, DrawMode.AdditiveAndGlow,0);
                if (type == PowerupType.Negative)
                    gameManager.Player.NegativeEnergy = 1f;
                else
                    gameManager.Player.PositiveEnergy = 1f;
            }
        }

        private void UpdateWorld()
        {
            world = Matrix.Identity;
            world.Forward = forward;
            world.Up = up;
            world.Right = right;
            world.Translation = position;
        }

        #region Dispose
        public Boolean IsDisposed { get { return isDisposed; } }
        private Boolean isDisposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(Boolean disposing)
        {
            if (disposing && !isDisposed)
            {
                PowerupParticles.SetTotalTime(0);
                if (this.box != null)
                {
                    this.box.Dispose();
                    this.box = null;
                }
                isDisposed = true;
            }
        }
        #endregion
    }
}
