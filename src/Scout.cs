using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    public class Scout : EnemyShip
    {
        // extra weapon and boost systems
        private RugoidWeapon Weapon;
        private RandomSphericalControl SphereControl;

        // particle systems
        private ParticleSystem particleBoost;

        public EnemyType Type
        {
            get { return EnemyType.Scout; }
        }
        public Scout(GameManager gameManager, Model EnemyModel, WaypointList PathSettings, Enemy EnemySettings)
            : base()
        {
            this.gameManager = gameManager;
            this.EnemyModel = EnemyModel;
            this.PathSettings = PathSettings;
            this.EnemySettings = EnemySettings;

            particleBoost = gameManager.AddParticleSystem(ParticleSystemType.ShipTrail, world);
            // The huge total time keeps the trail from ending by itself. Cleanup sets it to 0 to
            // end it.
            particleBoost.SetTotalTime(10000000000f);

            // The weapon must exist before Reset runs, because Reset calls Weapon.Update.
            Weapon = new RugoidWeapon(gameManager, gameManager.projectileModels[0], Matrix.Identity);

            // Reposition the collsion box.
            CollideBox = new BoxCollider.CollisionBox(-EnemySettings.collisionRadius, EnemySettings.collisionRadius);

            // Path must exist before Reset, which fills it through SetWaypoints and reads its
            // first point.
            Path = new LinkedList<Vector3>();
            Reset();
        }
        /// <summary>
        /// Called by Enemy Manager for new enemy objects,
        /// and when level is restarted to get Enemies back to original state.
        /// </summary>
        public override void Reset()
        {
            // Scouts use a random sphere unless a waypoints file is given.
            if (EnemySettings.WaypointsFile.CompareTo("Random") == 0)
            {
                position = RandomSphericalControl.GetRandomPointInSphere(100, 550, ((int)EnemySettings.spawnTime) * 200);
                SphereControl = new RandomSphericalControl((int)(EnemySettings.spawnTime * 100), position.Length(), position);
            }
            else
            {
                // set waypoints
                SetWaypoints();
                // SetWaypoints must leave at least one point here, because Path.First is null on
                // an empty list.
                position = Path.First.Value;
                SphereControl = new RandomSphericalControl((int)(EnemySettings.spawnTime * 100), position.Length(), position);
            }

            // init orientation
            spinAxis = forward;
            // init velocity
            velocity = Vector3.Zero;
            // ControlEnemy recomputes forward each frame from the position, so this only sets the
            // starting basis.
            forward = Vector3.Forward;
            up = Vector3.Up;
            right = Vector3.Right;
            // init movement kinematics
            spinVel = 1.5f;

            // init world
            scaleFactor = 1.5f;

            // init attributes
            speed = EnemySettings.speed;
            // Energy and points come from GameOptions, so every scout gets the same values
            // whatever its EnemySettings hold.
            energy = GameOptions.ScoutEnergy;
            points = GameOptions.ScoutPoints;
            spawnTime = EnemySettings.spawnTime;

            // init transform
            UpdateEnemyWorld();
            // The trail transform is built from world, so world must be updated first.
            UpdateParticleBoost();

            // weapon and booster reset
            Weapon.Update(0.0f, world);
            // The trail stays hidden until SpawnEnemy enables it.
            particleBoost.Enabled = false;
        }

        /// <summary>
        /// return enemy type
        /// </summary>
        /// <returns></returns>
        public override EnemyType GetEnemyType()
        {
            return EnemyType.Scout;
        }
        /// <summary>
        /// no bone resets for scouts
        /// </summary>
        public override void BoneResets() {  }

        /// <summary>
        /// called by manager when enemy spawns
        /// </summary>
        public override void SpawnEnemy()
        {
            // The spawn effect appears 10 units ahead along forward.
            Vector3 spawnPos = position + (10 * forward);
            gameManager.AddAnimSprite(AnimSpriteType.Spawn, spawnPos, 140f, 80f, 30f, DrawMode.Additive, 0);
            particleBoost.Enabled = true;
            Weapon.ActivateWeaponParticles = true;
            HasSpawned = true;
            gameManager.GameEvent(EnemySettings.spawnEvent);
            gameManager.audioManager.Play3DCue("rugoid_spawn", this);
        }


        /// <summary>
        /// update all objects: physics, weapons, controls
        /// </summary>
        /// <param name="elapsed">frame time</param>
        protected override void ControlEnemy(float elapsed)
        {
            // The weapon is updated with the world this frame had before moving. Position comes
            // before direction, so forward aims from the new position.
            Weapon.Update(elapsed, world);
            SphereControl.Update(elapsed);
            CalculatePosition(elapsed);
            CalculateSpin(elapsed);
            CalculateDirection();
            WeaponControls();

            UpdateParticleBoost();
        }

        /// <summary>
        /// cleans up explosions and other disposal.
        /// </summary>
        public override void Cleanup()
        {
            gameManager.AddAnimSprite(AnimSpriteType.ShipRed, position, 100 , 0, 20, DrawMode.AdditiveAndGlow, 0);
            gameManager.AddParticleSystem(ParticleSystemType.ShipExplodeRed, world);
            gameManager.audioManager.Play3DCue("ship_explode", this);

            Weapon.Cleanup();
            // A total time of 0 ends the trail system. The system itself is not removed here.
            particleBoost.SetTotalTime(0.0f);
        }

        /// <summary>
        /// Draw Scout when it is alive and has spawned.
        /// </summary>
        public override void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            if (IsAlive && HasSpawned)
            {
                gameManager.DrawScout(gd, EnemyModel, technique, cameraPosition, world, viewProjection, lights);
            }
        }

        /// <summary>
        /// basic movement
        /// </summary>
        protected void CalculateDirection()
        {
            // Forward always points from the scout toward the origin. A position at the origin
            // would give a zero vector to normalize.
            forward = new Vector3(-position.X, -position.Y, -position.Z);
            forward.Normalize();
            spinAxis = forward; // used for fire missile
        }

        /// <summary>
        /// spinny movement
        /// </summary>
        /// <param name="elapsed">frame time</param>
        protected void CalculateSpin(float elapsed)
        {
            // Spin is never wrapped and grows by 1.5 radians per second.
            spin += spinVel * elapsed;
        }

        /// <summary>
        /// get position from sph. control
        /// </summary>
        /// <param name="elapsed"></param>
        protected void CalculatePosition(float elapsed)
        {
            position = SphereControl.GetPosition(elapsed);
        }

        protected void WeaponControls()
        {
            // fire when ready and close to predicted player position
            if (Weapon.IsCharged())
            {
                // The aim point is 1000 units along the weapon's reversed forward. The scout fires
                // only when the player is within 500 units of that point.
                Vector3 target = -Weapon.Forward * 1000;

                if (Vector3.Distance(target, gameManager.Player.Position) < 500)
                {
                    Weapon.Fire(GameOptions.ScoutProjectileSpeed, target);
                }
            }
        }

        private void UpdateParticleBoost()
        {
            // The trail sits 2 units behind the ship and is counter-rotated by the spin about
            // forward.
            particleBoost.SetTransform(world * Matrix.CreateTranslation(-forward.X * 2, -forward.Y * 2, -forward.Z * 2) * Matrix.CreateFromAxisAngle(forward, -spin));
            // With spinVel at 1.5 the scale is 0.08 + 0.015 = 0.095.
            particleBoost.VelocityScale = .08f + .01f * Math.Abs(spinVel);
        }




    }
}
