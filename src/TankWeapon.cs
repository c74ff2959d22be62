using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BadAtomXNA
{
	/// <summary>
	/// A class that handles the Tank's Gun. Not only are there 3 different particles being used, but also
	/// a sine oscillation that controls the location of the projectiles.
	/// </summary>
	public class TankWeapon : EnemyWeapon
	{
		#region Variables
        private Random weaponSpin;

		private Model WeaponModel;
		private ParticleSystem chargeParticles;
		private ParticleSystem chargeParticles2;
		private ParticleSystem chargeParticles3;
		private Projectile projectile;
		private Projectile projectile2;
		private Projectile projectile3;
		
		// Location matrices. These are where the and graphics of the projectile are located.
		protected Matrix projectileWorld;
		protected Matrix projectileWorld2;
		protected Matrix projectileWorld3;
		private Matrix projectileGraphics;
        private Matrix projectileGraphics2;
        private Matrix projectileGraphics3;

		// Projectile oscillation location matrices.
		private Matrix Offset2 = Matrix.Identity;
        private Matrix Offset3 = Matrix.Identity;

		// Sine function use.
		float sinTime;

		// The charge level of the weapon.
		private float weaponCharge;
		public float WeaponCharge
		{
			get { return weaponCharge; }
		}
		#endregion

		#region LifeCycle
		public TankWeapon(GameManager gameManager, Model WeaponModel, Matrix Translation)
		{
			weaponSpin = new Random();
			
			this.gameManager = gameManager;
			this.WeaponModel = WeaponModel;

			// Non-zero start so the first UpdateParameters, clamped to at least 0.01, already
			// gives the charge models a visible scale.
			weaponCharge = 0.00001f;

			chargeParticles = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Translation);
			// A near-endless lifetime keeps the charge smoke alive for as long as the tank lives;
			// Cleanup sets it to zero to let it die out.
			chargeParticles.SetTotalTime(1.0e10f);
			chargeParticles.Enabled = false;
			chargeParticles2 = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Translation);
			chargeParticles2.SetTotalTime(1.0e10f);
			chargeParticles2.Enabled = false;
			chargeParticles3 = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Translation);
			chargeParticles3.SetTotalTime(1.0e10f);
			chargeParticles3.Enabled = false;
		}
		#endregion

		#region EnemyWeapon Overrides
		protected override void UpdateParameters(float elapsed)
		{
			// The weaponCharge calculation. Value must be clamped, and the time elapsed is divided by GameOptions.TankChargeTime.
			weaponCharge = MathHelper.Clamp(weaponCharge + elapsed / GameOptions.TankChargeTime, 0.01f, 1.0f);
			chargeParticles.VelocityScale = weaponCharge * 0.025f;
			chargeParticles2.VelocityScale = chargeParticles.VelocityScale;
			chargeParticles3.VelocityScale = chargeParticles.VelocityScale;
            // 2.092301 rad is close to 120 degrees, so up, Offset2 and Offset3 spread the three
            // barrels evenly around forward.
            Offset2 = Matrix.CreateTranslation(up) * Matrix.CreateFromAxisAngle(forward, 2.092301f);
            Offset3 = Offset2 * Matrix.CreateFromAxisAngle(forward, 2.092301f);

			// If the projectiles are not null, then the sine function ouput is used to cause an oscillation for the tank's cannon.
			// I know that sounds insane, but something like this is VERY computationally cheap, and doesn't
			// abuse the physics engine.
            if (projectile != null && projectile2 != null && projectile3 != null)
            {
            	// NormalizedTime is taken to run from 0 to 1, so sinTime runs over 0..PI and the
            	// sine is a single positive arc. Side offsets therefore start at 0, peak at 120
            	// units mid-flight and return to 0.
            	sinTime = projectile.NormalizedTime * (float)Math.PI;
            	float sine = (float)Math.Sin(sinTime) * 120.0f;
            	projectile.offset = up * sine;
            	projectile2.offset = Offset2.Translation * sine;
            	projectile3.offset = Offset3.Translation * sine;
            }
		}

		/// <summary>
		/// Updates the location and graphics of the weapon projectile. This is necessary for the accuracy-centric
		/// idea of the game.
		/// </summary>
		protected override void UpdateWeaponsWorld(Matrix translation)
		{
            // Barrels sit 28 units behind along forward and 13 units out along each of the three
            // radial directions, all multiplied by TankScaleFactor.
            projectileWorld = translation * Matrix.CreateTranslation(-Forward * 28.0f * GameOptions.TankScaleFactor + up * 13.0f * GameOptions.TankScaleFactor);
            projectileWorld2 = translation * Matrix.CreateTranslation(-Forward * 28.0f * GameOptions.TankScaleFactor + Offset2.Translation * 13.0f * GameOptions.TankScaleFactor);
            projectileWorld3 = translation * Matrix.CreateTranslation(-Forward * 28.0f * GameOptions.TankScaleFactor + Offset3.Translation * 13.0f * GameOptions.TankScaleFactor);
            // Scale comes first so the charge model grows in place at the barrel and its position
            // is not scaled.
            projectileGraphics = Matrix.CreateScale(weaponCharge) * projectileWorld;
            projectileGraphics2 = Matrix.CreateScale(weaponCharge) * projectileWorld2;
            projectileGraphics3 = Matrix.CreateScale(weaponCharge) * projectileWorld3;
			chargeParticles.SetTransform(projectileWorld);
			chargeParticles2.SetTransform(projectileWorld2);
			chargeParticles3.SetTransform(projectileWorld3);
		}

		/// <summary>
		/// Fires the weapon. In this class' case, only resets the weaponCharge, adds in some explosion particles,
		/// and creates the projectile using gameManager.AddProjectile, which allows the GameManager to keep track
		/// of the projectile. This should be a function for all Weapon classes of type EnemyWeapon.
		/// </summary>
		public override void Fire(float velocity, Vector3 TargetPosition)
		{
			// The projectile takes its world from the last UpdateWeaponsWorld, so that call must
			// run before Fire or the shot starts at a stale or default matrix.
			projectile = gameManager.AddProjectile(ProjectileType.TankCannon, 1, projectileWorld, velocity, WeaponCharge, TargetPosition, RenderTechnique.ViewMapping);
            projectile.SetExplosion(AnimSpriteType.Ship, 100.0f, 30.0f, DrawMode.AdditiveAndGlow, 0.0f, 0.0f, null);
			ParticleSystem parSys = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Matrix.Identity);
			parSys.VelocityScale = 0.05f;
            projectile2 = gameManager.AddProjectile(ProjectileType.TankCannon, 1, projectileWorld2, velocity, WeaponCharge, TargetPosition, RenderTechnique.ViewMapping);
			projectile2.SetExplosion(AnimSpriteType.ShipRed, 240.0f, 30.0f, DrawMode.AdditiveAndGlow, 0.0f, 0.0f, null);
			ParticleSystem parSys2 = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Matrix.Identity);
			parSys2.VelocityScale = 0.05f;
            projectile3 = gameManager.AddProjectile(ProjectileType.TankCannon, 1, projectileWorld3, velocity, WeaponCharge, TargetPosition, RenderTechnique.ViewMapping);
            // Only the third projectile carries the explosion sound cue, so one volley plays one
            // sound rather than three.
            projectile3.SetExplosion(AnimSpriteType.Ship, 180.0f, 30.0f, DrawMode.AdditiveAndGlow, 100.0f, 270.0f, "ship_explode");
			ParticleSystem parSys3 = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, Matrix.Identity);
			parSys3.VelocityScale = 0.05f;

			projectile.SetTrail(parSys, Matrix.Identity);
			projectile2.SetTrail(parSys2, Matrix.Identity);
			projectile3.SetTrail(parSys3, Matrix.Identity);

			// Resetting sinTime has no lasting effect, because UpdateParameters recomputes it from
			// the new projectile's time.
			weaponCharge = 0.0f;
			sinTime = 0.0f;
		}

		/// <summary>
		/// Draws the weapon.
		/// </summary>
		public override void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
		{
			gameManager.DrawModel(gd, WeaponModel, technique, cameraPosition, projectileGraphics, viewProjection, lights);
			gameManager.DrawModel(gd, WeaponModel, technique, cameraPosition, projectileGraphics2, viewProjection, lights);
			gameManager.DrawModel(gd, WeaponModel, technique, cameraPosition, projectileGraphics3, viewProjection, lights);
		}

		/// <summary>
		/// Performs cleanup operations after the ship dies. Not SUPER necessary, but interesting if there is still
		/// the chargeParticle smoke after the ship dies.
		/// </summary>
		public override void Cleanup()
		{
			chargeParticles.SetTotalTime(0.0f);
			chargeParticles2.SetTotalTime(0.0f);
			chargeParticles3.SetTotalTime(0.0f);
		}

		/// <summary>
		/// A function that activates the Weapon's shooting smoke. 
		/// </summary>
		public bool ActivateWeaponParticles
		{
            set { chargeParticles.Enabled = value;
            chargeParticles2.Enabled = value;
            chargeParticles3.Enabled = value; }
		}

		/// <summary>
		/// A function that returns a boolean value representing if the weaponCharge of this weapon is 1.0f
		/// </summary>
		public bool IsCharged()
		{
			// Exact float compare works because the clamp in UpdateParameters gives exactly 1.0f
			// once the charge saturates.
			if (weaponCharge == 1.0f)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
	}
}
