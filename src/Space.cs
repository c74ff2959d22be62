/*
 * Keeps the world frame used for the space backdrop and drives the always-on bling particle
 * system. Each Update enables the particles and sets their speed from the player's stabilization,
 * resets Direction, Up and right to the standard axes, and rebuilds the world matrix. Only the
 * translation can differ between frames, taken from the public Position field.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BoxCollider;

namespace BadAtomXNA
{
    /// <summary>
    /// Space class to simulate wormhole effects and set warp speed.
    /// </summary>
    public class Space
    {
        private GameManager gameManager;

        public ParticleSystem BlingParticles;
     
        public Vector3 Position;                 // Position of the worldspace
        public Vector3 Direction;                       // Direction of the worldspace
        public Vector3 Up;                             // Up vector of the worldspace

        private Vector3 right;

        private Matrix world;

        /// <summary>
        /// Constructor, sets direction and initial position, then builds the matrix
        /// </summary>
        /// <param name="InitPosition"></param>
        public Space(GameManager gameManager, Vector3 InitPosition)
        {
            // Reset must run before Update so that the first world matrix uses InitPosition.
            Reset(InitPosition);
            
            this.gameManager = gameManager;
            BlingParticles = gameManager.AddParticleSystem(ParticleSystemType.BlingParticles, world);
            BlingParticles.SetTotalTime(10000000000.0f);    // Infinite.
           
            // Builds world once so that Transform is valid before the first frame's Update.
            Update(1);
        }

        public void Reset(Vector3 InitPosition)
        {
            Position = InitPosition;
            Direction = Vector3.Forward;
            Up = Vector3.Up;
            right = Vector3.Right;
        }

        /// <summary>
        /// Update position and orientation
        /// </summary>
        public void Update(float elapsed)
        {
            UpdateBling();
            UpdateDirection();
            UpdateRight();
            UpdateUp();
            UpdateSpaceWorld();
        }

        /// <summary>
        /// Resets the forward vector
        /// </summary>
        private void UpdateDirection()
        {
            // Direction, right and Up are reset to the standard axes on every Update, so anything
            // written to the public Direction or Up fields lasts only until the next Update.
            this.Direction = Vector3.Forward;
            this.Direction.Normalize();
        }

        private void UpdateRight()
        {
            right = Vector3.Right;
            right.Normalize();
        }

        private void UpdateUp()
        {
            Up = Vector3.Up;
            Up.Normalize();
        }

        public void UpdateBling()
        {
            BlingParticles.Enabled = true;           
            // With an identity transform the particles are not moved by Position or by this
            // object's orientation.
            BlingParticles.SetTransform(Matrix.Identity);
            // Lower stabilization means faster particles: Stabilization 0 gives 0.025, 0.5 gives
            // 0.015 and 1 gives 0.005.
            BlingParticles.VelocityScale = (0.005f + (0.02f - gameManager.Player.Stabilization * 0.02f));

        }

        private void UpdateSpaceWorld()
        {
            world = Matrix.Identity;
            world.Forward = this.Direction;
            world.Up = this.Up;
            world.Right = this.right;
            // Translation is the only part of the matrix that changes from frame to frame.
            world.Translation = Position;
        }

        public Matrix Transform
        {
            get 
            { 
                return world; 
            }
        }

        public Vector3 Right
        {
            get { return right; }
        }
    }
}
