/*
 * Weapons carried by enemies. EnemyWeapon derives a weapon's position and its unit Forward, Right
 * and Up vectors from the owner's transform on each Update. It then lets the subclass place its
 * effects and advance its charge, and each subclass decides what firing means. RugoidWeapon grows
 * a visible projectile model with a particle glow, launches a blaster projectile through
 * GameManager when Fire is called, and then restarts its charge and cooldown. LeaperWeapon has no
 * projectile: it turns a beam particle system on once an externally set WeaponCharge passes 13,
 * and adds damage while the beam's end point lands on player 0. Both weapons pass themselves to
 * the audio manager as the sound's emitter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace BadAtomXNA
{
    public abstract class EnemyWeapon : IAudioEmitter
    {
        protected GameManager gameManager;
        protected Vector3 position;
        protected Vector3 forward;
        protected Vector3 up;
        protected Vector3 right;
        private Vector3 velocity;


        protected abstract void UpdateWeaponsWorld(Matrix translation);
        protected abstract void UpdateParameters(float elapsed);
        public abstract void Fire(float velocity, Vector3 TargetPosition);
        public abstract void Cleanup();

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }

        public Vector3 Right
        {
            get { return right; }
            set { right = value; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }

        /// <summary>
        /// Keeps only the direction of the transform's translation and puts the weapon at distance
        /// GameOptions.InitPlayerPosition.Z from the origin; e.g. a translation of (0, 0, 300) with
        /// that Z at 200 gives (0, 0, 200).
        /// </summary>
        protected void UpdatePosition(Matrix translation)
        {
            Vector3 pos = translation.Translation;
            pos.Normalize();
            position = pos * GameOptions.InitPlayerPosition.Z;
        }

        protected void UpdateDirection(Matrix translation)
        {
            forward = translation.Forward;
            forward.Normalize();
        }

        protected void UpdateRight(Matrix translation)
        {
            right = translation.Right;
            right.Normalize();
        }

        protected void UpdateUp(Matrix translation)
        {
            up = translation.Up;
            up.Normalize();
        }

        public abstract void Draw(GraphicsDevice gd, RenderTechnique technique,
            Vector3 cameraPosition, Matrix viewProjection, LightList lights);


        /// <summary>
        /// The order matters: the frame vectors are refreshed before UpdateWeaponsWorld because
        /// both subclasses offset their effects along forward. UpdateParameters runs last, so a
        /// RugoidWeapon's model scale uses the charge from the previous call.
        /// </summary>
        public void Update(float elapsed, Matrix Transform)
        {
            UpdatePosition(Transform);
            UpdateDirection(Transform);
            UpdateRight(Transform);
            UpdateUp(Transform);
            UpdateWeaponsWorld(Transform);

            UpdateParameters(elapsed);
        }
    }

    /// <summary>
    /// Blaster weapon whose projectile model grows with charge and sits 15 units opposite Forward
    /// until fired.
    /// </summary>
    public class RugoidWeapon : EnemyWeapon
    {
        /// <summary>
        /// Vars that make weapon occasionally look like it is spinning
        /// </summary>
        private Random weaponSpin;

        protected Model WeaponModel;
        private ParticleSystem chargeParticles;
        private Projectile projectile;

        // Placement of blaster weapons
        private Matrix projectileWorld;
        private Matrix projectileGraphics;

        // Variables detailing blaster firing/reloads
        private float shotDelayer;
        private float shotDelayReset;
        private float weaponCharge;
        public float ShotDelayer
        {
            get { return shotDelayer; }
        }
        public float WeaponCharge
        {
            get { return weaponCharge; }
        }

        /// <summary>
        /// The charge glow is created disabled with a total time of 1e+10, so it lasts until
        /// Cleanup zeroes it; ActivateWeaponParticles switches it on. The first shot waits
        /// GameOptions.BlasterChargeTime and later shots wait shotDelayReset (1 second).
        /// </summary>
        public RugoidWeapon(GameManager gameManager, Model WeaponModel, Matrix Translation)
        {
            weaponSpin = new Random();

            this.gameManager = gameManager;
            this.WeaponModel = WeaponModel;
            shotDelayer = GameOptions.BlasterChargeTime;
            weaponCharge = .00001f;
            shotDelayReset = 1f;

            chargeParticles = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Translation);
            chargeParticles.SetTotalTime(1e+10f);
            chargeParticles.Enabled = false;

        }

        protected override void UpdateParameters(float elapsed)
        {
            shotDelayer -= elapsed;
            // Charge grows by 0.2 per second and is clamped to [0.1, 1], so after Fire zeroes it
            // the next update lifts it straight to 0.1; from 0.1 it reaches 1 after 4.5 seconds.
            // The glow's velocity scale follows, from 0.008 up to 0.035.
            weaponCharge = MathHelper.Clamp((weaponCharge + (elapsed *.2f)), .1f, 1.0f);
            chargeParticles.VelocityScale =  .005f + (weaponCharge * .03f);// how fast the flames go backwards
        }

        protected override void UpdateWeaponsWorld(Matrix translation)
        {
            projectileWorld = translation * Matrix.CreateTranslation( -Forward * 15f );
            // Scales the model by the current charge and applies a fresh random Y rotation from
            // Random.Next on each call, which gives the occasional spinning look.
            projectileGraphics = Matrix.CreateScale(weaponCharge)  * projectileWorld * Matrix.CreateRotationY(weaponSpin.Next());
            chargeParticles.SetTransform(projectileWorld);
        }

        /// <summary>
        /// Uses projectileWorld from the last Update, so Update must have run at least once before
        /// Fire. The current charge is handed to the projectile before it is reset below.
        /// </summary>
        public override void Fire(float velocity, Vector3 TargetPosition)
        {
            // create the blaster bolt			
            projectile = gameManager.AddProjectile(ProjectileType.Blaster, 1, projectileWorld,
                velocity, WeaponCharge, TargetPosition, RenderTechnique.ViewMapping);
            projectile.SetExplosion(AnimSpriteType.Blaster, 30f, 30f, DrawMode.AdditiveAndGlow, 0f, 0f, null);

            ParticleSystem flames = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Matrix.Identity);
            flames.VelocityScale = .05f;// how fast the flames go backwards

            projectile.SetTrail(flames, Matrix.Identity);

            gameManager.audioManager.Play3DCue("fire_primary", this);

            // set blaster cooldown
            weaponCharge = 0;
            // The weapon counts as charged again once 1 second has elapsed and shotDelayer drops
            // strictly below zero, as tested in IsCharged.
            shotDelayer = shotDelayReset;
        }

        public override void Cleanup()
        {
            // Zeroing the total time ends the near-endless lifetime given to the glow in the
            // constructor.
            chargeParticles.SetTotalTime(0f);
        }
        public bool ActivateWeaponParticles
        {
            set { chargeParticles.Enabled = value; }
        }

        public bool IsCharged()
        {
            return (shotDelayer < 0) ? true : false;
        }

        public override void Draw(GraphicsDevice gd, RenderTechnique technique,
            Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            gameManager.DrawModel(gd, WeaponModel, technique, cameraPosition, projectileGraphics, viewProjection, lights);
        }
    }

    /// <summary>
    /// Beam weapon with no projectile; its owner raises WeaponCharge, and UpdateParameters switches
    /// the beam and its damage on above 13.
    /// </summary>
    public class LeaperWeapon : EnemyWeapon
    {
        public ParticleSystem Beam;
        private Cue BeamCue;
        private float weaponCharge;        

        public float WeaponCharge
        {
            get { return weaponCharge; }
            set { weaponCharge = value; }
        }

        public LeaperWeapon(GameManager gameManager, Matrix Translation)
        {
            this.gameManager = gameManager;
            weaponCharge = .00001f;

            Beam = gameManager.AddParticleSystem(ParticleSystemType.Beam, Translation);
            Beam.SetTotalTime(1e+10f);
            Beam.Enabled = false;
            Beam.VelocityScale = .05f;
        }

        protected override void UpdateParameters(float elapsed)
        {
            // The ChargeUp cue plays only on the update where the beam goes from off to on. While
            // the charge stays above 13, one point of damage is added on every update in which
            // StruckPlayer holds, so total damage grows with the number of updates.
            if (weaponCharge > 13f)
            {
                if (!Beam.Enabled)
                {
                    BeamCue = gameManager.audioManager.Play3DCue("ChargeUp", this);
                }
                Beam.Enabled = true;

                if (StruckPlayer())
                {
                    gameManager.AddDamage(1f, Vector3.Zero);
                }
            }
            else
            {
                Beam.Enabled = false;
            }
        }

        protected override void UpdateWeaponsWorld(Matrix translation)
        {
            // Places the beam emitter 15 units opposite forward from the owner's transform, the
            // same offset the Rugoid projectile uses.
            Beam.SetTransform(translation * Matrix.CreateTranslation(-forward * 15f));
        }

        /// <summary>
        /// Does nothing; the beam is driven only by WeaponCharge in UpdateParameters.
        /// </summary>
        public override void Fire(float velocity, Vector3 TargetPosition)
        {
        }

        /// <summary>
        /// Samples the point 700 units along -forward from the origin, not from the weapon's
        /// position, and counts a hit when GetPlayerAtPosition returns 0 there.
        /// </summary>
        private bool StruckPlayer()
        {
            Vector3 target = -forward;

            int player = gameManager.GetPlayerAtPosition(target * 700f);

            if (player == 0) return true;
            return false;
        }
        
        public override void Cleanup() 
        {
            Beam.SetTotalTime(0f);
        }

        public override void Draw(GraphicsDevice gd, RenderTechnique technique,
            Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
        }
    }
}
