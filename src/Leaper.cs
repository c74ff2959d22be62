using System;
using System.Collections.Generic;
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
	/// This is a class that is a more derived form of the EnemyShip class. This guy is definitely
	/// one of the more complex enemies (If such a thing is possible) that exist in the game.
	/// </summary>
	public class Leaper : EnemyShip
	{
		#region Variables
		private ParticleSystem particleBoost;

		private LeaperWeapon Weapon;
		private LeaperControl Control; // This guy is a bit more complex because this control requires inheritance.
		ModelBone[] FlapBones;
		Matrix[] FlapTransforms;
		Matrix[] boneTransforms;

		public EnemyType Type { get { return EnemyType.Leaper; } }
		#endregion

		#region EnemyShip Implementation
		public Leaper(GameManager gameManager, Model EnemyModel, WaypointList PathSettings, Enemy EnemySettings)
		{
			this.gameManager = gameManager;
			this.EnemyModel = EnemyModel;

			// Standard pre-initialization stuff
			FlapBones    = new ModelBone[6];
			FlapTransforms = new Matrix[6];
			// Sized to the whole model because CopyAbsoluteBoneTransformsTo fills a transform for
			// every bone.
			boneTransforms = new Matrix[EnemyModel.Bones.Count];
			// Must run after EnemyModel is set and the arrays are allocated, and before Reset.
			LoadBones();

			this.PathSettings = PathSettings;
			this.EnemySettings = EnemySettings;

			// The particleBoost is the trail of particles that follow the leaper
			particleBoost = gameManager.AddParticleSystem(ParticleSystemType.ShipTrail, world);
			particleBoost.SetTotalTime(1.0e10f);

			// Instantiate a new Weapon
			Weapon = new LeaperWeapon(gameManager, Matrix.Identity);
			CollideBox = new BoxCollider.CollisionBox(-EnemySettings.collisionRadius, EnemySettings.collisionRadius);

			Path = new LinkedList<Vector3>();

			// Reset needs PathSettings, EnemySettings, Path, Weapon and particleBoost, so it must
			// be the last step here.
			Reset();
		}

		/// <summary>
		/// If there are no waypoint files, then the leaper will spawn in a random location in space.
		/// Otherwise, grab the waypoints first position and use that as the spawning position. The spawn time of the leaper
		/// is also taken into consideration when spawning in leaper controls.
		/// 
		/// Other things done in this loop is standard ship resets, including hiding particle trails etc.
		/// </summary>
		public override void Reset()
		{
			// "Random" as the waypoints file means no path; the spawn point is placed in a shell
			// from 100 to 550 units, seeded from the spawn time.
			if (EnemySettings.WaypointsFile.CompareTo("Random") == 0)
			{
				position = RandomSphericalControl.GetRandomPointInSphere(100.0f, 550.0f, (int)(EnemySettings.spawnTime) * 200);
				// Spawn time times 100 becomes an integer seed, so enemies with equal spawn times
				// get matching control behaviour.
				Control = new LeaperControl(gameManager, (int)(EnemySettings.spawnTime * 100.0f), position.Length(), position);
			}
			else
			{
				SetWaypoints();
				position = Path.First.Value;
				Control = new LeaperControl(gameManager, (int)(EnemySettings.spawnTime * 100.0f), position.Length(), position);
			}

			// Set from the previous forward before forward is reset below.
			spinAxis = forward;
			velocity = Vector3.Zero;
			forward = Vector3.Forward;
			up = Vector3.Up;
			right = Vector3.Right;
			spinVel = 0.0f;
			scaleFactor = 2.5f;

			speed = EnemySettings.speed;

			energy = GameOptions.LeaperEnergy;
			points = GameOptions.LeaperPoints;
			spawnTime = EnemySettings.spawnTime;

			UpdateEnemyWorld();
			UpdateParticleBoost();
			Weapon.Update(0.0f, world);

			particleBoost.Enabled = false;
		}

		public override EnemyType GetEnemyType()
		{
			return EnemyType.Leaper;
		}
		public override void SpawnEnemy()
		{
			Vector3 teleportPosition = position + 10.0f * forward;
			gameManager.AddAnimSprite(AnimSpriteType.Missile, teleportPosition, 140.0f, 80.0f, 30.0f, DrawMode.Additive, 0);
			particleBoost.Enabled = true;
			Weapon.Beam.Enabled = true;
			HasSpawned = true;
			gameManager.GameEvent(EnemySettings.spawnEvent);

			gameManager.audioManager.Play3DCue("rugoid_spawn", Weapon);
		}
		protected override void ControlEnemy(float elapsed)
		{
			Weapon.Update(elapsed, world);
			Control.Update(elapsed);
			CalculatePosition(elapsed);
			CalculateSpin(elapsed);
			CalculateDirection();
			WeaponControls();
			UpdateParticleBoost();
		}
		public override void Cleanup()
		{
			gameManager.AddAnimSprite(AnimSpriteType.ShipRed, position, 75.0f, 0.0f, 20.0f, DrawMode.AdditiveAndGlow, 0);
			gameManager.AddParticleSystem(ParticleSystemType.ShipExplodeRed, world);
			gameManager.audioManager.Play3DCue("ship_explode", this);
			
			SetFlaps(0.0f);
			Weapon.Cleanup();
			particleBoost.SetTotalTime(0.0f);
		}
		public override void BoneResets()
		{
			SetFlaps(0.0f);
		}
		public override void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
		{
			if (IsAlive && HasSpawned)
			{
				// SetFlaps is all spin velocity controlled, so its values are pretty huge. The division is for accuracy.
				SetFlaps(Control.GetSpinVelocity() * 0.2f - 1.0f);
				gameManager.DrawLeaper(gd, EnemyModel, technique, cameraPosition, world, viewProjection, lights, boneTransforms);
			}
		}
		#endregion

		#region Protected Functions
		protected void CalculateDirection()
		{
			// Facing always points at the world origin, which is why this cannot run when the
			// position is exactly zero: normalising a zero vector gives NaN.
			forward = new Vector3(-position.X, -position.Y, -position.Z);
			forward.Normalize();
			spinAxis = forward;
		}
		protected void CalculateSpin(float elapsed)
		{
			spinVel = Control.GetSpinVelocity();
			spin += spinVel * elapsed;
		}
		protected void CalculatePosition(float elapsed)
		{
			position = Control.Position;
		}
		protected void WeaponControls()
		{
			Weapon.WeaponCharge = spinVel;
		}
		private void UpdateParticleBoost()
		{
			particleBoost.SetTransform(world * Matrix.CreateTranslation(-forward.X * 2.0f, -forward.Y * 2.0f, -forward.Z * 2.0f) * Matrix.CreateFromAxisAngle(forward, -spin));
			particleBoost.VelocityScale = 0.001f + 0.01f * Math.Abs(spinVel);
		}
		private void LoadBones()
		{
			FlapBones[0] = EnemyModel.Bones["Leaperjoint_arm5"];
			FlapBones[1] = EnemyModel.Bones["Leaperjoint_arm6"];
			FlapBones[2] = EnemyModel.Bones["Leaperjoint_arm7"];
			FlapBones[3] = EnemyModel.Bones["Leaperjoint_arm8"];
			FlapBones[4] = EnemyModel.Bones["Leaperjoint_arm9"];
			FlapBones[5] = EnemyModel.Bones["Leaperjoint_arm10"];

			// The bind-pose transforms are stored once so SetFlaps rotates from rest each time and
			// does not build on earlier rotations.
			FlapTransforms[0] = FlapBones[0].Transform;
			FlapTransforms[1] = FlapBones[1].Transform;
			FlapTransforms[2] = FlapBones[2].Transform;
			FlapTransforms[3] = FlapBones[3].Transform;
			FlapTransforms[4] = FlapBones[4].Transform;
			FlapTransforms[5] = FlapBones[5].Transform;

			SetFlaps(0.0f);
		}
		public void SetFlaps(float flapAngle)
        {
            Matrix rotation =
                Matrix.CreateRotationY(flapAngle);

            for (int i = 0; i < 6; i++)
            {
                FlapBones[i].Transform = rotation * FlapTransforms[i];
            }

            // Updates the absolute transforms used by DrawLeaper; it must follow any change to the
            // bone transforms.
            EnemyModel.CopyAbsoluteBoneTransformsTo(boneTransforms);
        }
		#endregion
	}
}
