/*
 * Manages a pair of charge orbs held above and below a carrier transform, one positive and one
 * negative, and fires them as projectiles. Update counts the shot cooldown down and grows each
 * orb's charge while the player has the matching energy. It then rebuilds the axis vectors and the
 * orb matrices and moves the charge particles onto the orbs. FirePositive and FireNegative spawn a
 * projectile from an orb's world matrix with its current charge, then spend energy and reset that
 * charge and the cooldown. Update must run before firing or drawing, since the orb matrices and
 * the reset delay are only set there.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BoxCollider;

namespace BadAtomXNA
{
    public class Blasters
    {
        private GameManager gameManager;

        Model BlasterModel;
        /// <summary>
        /// Holds the most recent projectile and trails; each shot overwrites them.
        /// </summary>
        Random blasterSpin = new Random();
        float gunRadius = 16.2f;
        public float GunRadius
        {
            get { return gunRadius; }
        }
        ParticleSystem chargeParticles1;
        ParticleSystem chargeParticles2;
        ParticleSystem Trail;
        ParticleSystem Trail2;
        Projectile projectile;
        float shotDelayer;
        float shotDelayReset;
        float blasterCharge;
        float blasterChargeNegative;
        public float ShotDelayer { get { return shotDelayer; } }
        public float BlasterCharge { get { return blasterCharge; } }
        public float BlasterChargeNegative { get { return blasterChargeNegative; } }
        Matrix projectile1World;     
        Matrix projectile2World;
        Matrix projectile1Graphics;
        Matrix projectile2Graphics;
        public Vector3 Direction;
        public Vector3 Up;
        public Vector3 Right;
        public bool ParticlesEnabled { set { chargeParticles1.Enabled = value; chargeParticles2.Enabled = value; } }
        float spin;
        /// <summary>
        /// Translation only places the two charge particle systems until the first Update moves
        /// them.
        /// </summary>
        public Blasters(GameManager gameManager, Model BlasterModel, Matrix Translation)
        {
            this.gameManager = gameManager;
            this.BlasterModel = BlasterModel;
            // The first shot waits the full charge time; later shots wait the firing rate captured
            // by the last Update.
            shotDelayer = GameOptions.BlasterChargeTime;
            blasterCharge = 0;
            chargeParticles1 = gameManager.AddParticleSystem(ParticleSystemType.BlasterCharge, Translation);
            chargeParticles2 = gameManager.AddParticleSystem(ParticleSystemType.BlasterChargeNegative, Translation);
            // A total time of 1E+10 keeps the charge effects running for the life of the blasters.
            chargeParticles1.SetTotalTime(1E+10f);
            chargeParticles2.SetTotalTime(1E+10f);
        }
        public void Update(float elapsed, Matrix Transform, float firingRate)
        {
            // The delay keeps counting below zero; IsCharged only tests the sign.
            shotDelayer -= elapsed;
            shotDelayReset = firingRate;
            // Charge rises 0.6 per second, clamped to 0.1..1, so a reset charge of 0 jumps to 0.1
            // on the first update with energy and reaches 1 about 1.5 s later. With no energy it
            // holds its value, which may still be 0 after a shot.
            if (gameManager.Player.PositiveEnergy > 0) blasterCharge = MathHelper.Clamp(blasterCharge + elapsed * 0.6f, 0.1f, 1);
            if (gameManager.Player.NegativeEnergy > 0) blasterChargeNegative = MathHelper.Clamp(blasterChargeNegative + elapsed * 0.6f, 0.1f, 1);
            UpdateDirection(Transform);
            UpdateRight(Transform);
            UpdateUp(Transform);
            UpdateBlastersWorld(Transform);

            chargeParticles1.Enabled = true;
            chargeParticles1.SetTransform(projectile1World);
            // Particle speed scales from 0.005 at no charge to 0.035 at full charge.
            chargeParticles1.VelocityScale = 0.005f + blasterCharge * 0.03f;
            chargeParticles2.Enabled = true;
            chargeParticles2.SetTransform(projectile2World);
            chargeParticles2.VelocityScale = 0.005f + blasterChargeNegative * 0.03f;

            // Spin is in radians for CreateRotationY, so the orbs turn 50 radians per second; the
            // value grows without wrapping.
            spin += elapsed * 50;

        }
        private void UpdateDirection(Matrix translation)
        {
            Direction = translation.Forward;
            Direction.Normalize();
        }
        private void UpdateRight(Matrix translation)
        {
            Right = translation.Right;
            Right.Normalize();
        }
        private void UpdateUp(Matrix translation)
        {
            Up = translation.Up;
            Up.Normalize();
        }
        /// <summary>
        /// This uses Up, so UpdateUp must run first in Update.
        /// </summary>
        private void UpdateBlastersWorld(Matrix translation)
        {
            // Read left to right, the matrices scale the orb by its charge and spin it about its
            // own Y axis. The carrier transform is then applied, and the orb is shifted 16.2 units
            // along the carrier's up axis. The negative orb spins the other way and sits the same
            // distance below.
            projectile1Graphics = Matrix.CreateScale(blasterCharge) * Matrix.CreateRotationY(spin) * translation * Matrix.CreateTranslation(Up * gunRadius);
            projectile2Graphics = Matrix.CreateScale(blasterChargeNegative) * Matrix.CreateRotationY(-spin) * translation * Matrix.CreateTranslation(Up * -gunRadius);
            // The world matrices leave out scale and spin, so projectiles and particles start with
            // the carrier's orientation at the orb centre.
            projectile1World = translation * Matrix.CreateTranslation(Up * gunRadius);
            projectile2World = translation * Matrix.CreateTranslation(Up * -gunRadius);
        }

        public void FirePositive(float velocity, Vector3 TargetPosition)
        {
            projectile = gameManager.AddProjectile(ProjectileType.Blaster, 0, this.projectile1World,
                velocity, blasterCharge, TargetPosition, RenderTechnique.ViewMapping);
            projectile.SetExplosion(AnimSpriteType.Blaster, 30, 30, DrawMode.AdditiveAndGlow);
            Trail = gameManager.AddParticleSystem(ParticleSystemType.BlasterTrail, Matrix.Identity);
            Trail.VelocityScale = 0.5f;
            projectile.SetTrail(Trail,Matrix.Identity);
            gameManager.PlaySound("fire_blaster");
            // Energy is only spent once the game clock passes PowerupSpawnTime; the cost is
            // BlasterEnergy times the charge, so a half-charged shot costs half, and energy is
            // clamped to 0..1.
            if (gameManager.GameManagerTime > GameOptions.PowerupSpawnTime) gameManager.Player.PositiveEnergy = MathHelper.Clamp(gameManager.Player.PositiveEnergy - GameOptions.BlasterEnergy * blasterCharge, 0, 1);
            blasterCharge = 0;
            shotDelayer = shotDelayReset;
        }
        public void FireNegative(float velocity, Vector3 TargetPosition)
        {
            projectile = gameManager.AddProjectile(ProjectileType.Blaster, 0, this.projectile2World, 
                velocity, blasterChargeNegative, TargetPosition, RenderTechnique.ViewMapping);
            // Marks this shot as the negative kind; the positive path leaves the flag as the
            // projectile set it.
            projectile.IsPositive = false;
            projectile.SetExplosion(AnimSpriteType.BlasterRed, 30, 30, DrawMode.AdditiveAndGlow);
            Trail2 = gameManager.AddParticleSystem(ParticleSystemType.BlasterTrailNegative, Matrix.Identity);
            Trail2.VelocityScale = 0.5f;                       
            projectile.SetTrail(Trail2, Matrix.Identity);
            gameManager.PlaySound("fire_blaster");
            if (gameManager.GameManagerTime > GameOptions.PowerupSpawnTime) gameManager.Player.NegativeEnergy = MathHelper.Clamp(gameManager.Player.NegativeEnergy - GameOptions.BlasterEnergy * blasterChargeNegative, 0, 1);
            blasterChargeNegative = 0;
            shotDelayer = shotDelayReset;
        }
        public bool IsCharged()
        {
            // A delay of exactly zero still counts as not charged.
            if (shotDelayer < 0) return true;
            return false;
        }
        /// <summary>
        /// Each orb is drawn at its charge scale, so an orb whose charge is 0 draws at zero size.
        /// </summary>
        public void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            gameManager.DrawModel(gd, gameManager.projectileModels[0], technique, cameraPosition, projectile1Graphics, viewProjection, lights);
            gameManager.DrawModel(gd, gameManager.projectileModels[0], technique, cameraPosition, projectile2Graphics, viewProjection, lights);
        }
    }
}
