/*
 * Runs a tank enemy whose position comes entirely from a TankControl, which starts either at a
 * random point or at the first waypoint. Each ControlEnemy step updates the weapon and controller,
 * takes the new position, advances spin, points forward at the origin, decides whether to wind up
 * and fire, and places the thruster trail. After Reset the trail stays off until SpawnEnemy turns
 * it on, and Cleanup ends it with an explosion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BoxCollider;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BadAtomXNA
{
    public class Tank : EnemyShip
    {
        private float shotDelay = GameOptions.TankShotDelay;

        private TankWeapon Weapon;
        private ParticleSystem particleBoost;
        private TankControl Control;

        private float addSpin = 0f;

        #region Standing Variables
        public EnemyType Type { get { return EnemyType.Tank; } }
        #endregion

        public Tank(GameManager gameManager, Model EnemyModel, WaypointList PathSettings, Enemy EnemySettings)
            : base()
        {
            this.gameManager = gameManager;
            this.EnemyModel = EnemyModel;
            this.PathSettings = PathSettings;
            this.EnemySettings = EnemySettings;

            particleBoost = gameManager.AddParticleSystem(ParticleSystemType.TankThruster, world);
            particleBoost.SetTotalTime(10000000000f);

            Weapon = new TankWeapon(gameManager, gameManager.projectileModels[0], Matrix.Identity);

            CollideBox = new CollisionBox(-EnemySettings.collisionRadius, EnemySettings.collisionRadius); //collision detection
            Path = new LinkedList<Vector3>();

            Reset(); //set position
        }

        public override void Reset()
        {
            // A waypoint file named Random skips the path and takes a start point from the random
            // helper. Both branches then build a TankControl seeded from spawnTime, with the start
            // distance as its radius.
            if(EnemySettings.WaypointsFile.CompareTo("Random") == 0)
            {
                // The cast here applies before the multiply, while in the control seed it applies
                // after: spawnTime 2.5 gives a point seed of 2 × 200 = 400 and a control seed of
                // 250.
                position = RandomSphericalControl.GetRandomPointInSphere(190f, 200f, (int)EnemySettings.spawnTime * 200);
                Control = new TankControl((int)(EnemySettings.spawnTime * 100), position.Length(), position, gameManager);
            }
            else
            {
                SetWaypoints();
                position = Path.First.Value;
                Control = new TankControl((int)(EnemySettings.spawnTime * 100), position.Length(), position, gameManager);
            }

            spinAxis = forward;
            velocity = Vector3.Zero;
            forward = Vector3.Forward;
            up = Vector3.Up;
            right = Vector3.Right;
            
            spinVel = GameOptions.TankSpinVel;
            scaleFactor = GameOptions.TankScaleFactor;
            speed = EnemySettings.speed;
            energy = GameOptions.TankEnergy;
            points = GameOptions.TankPoints;
            spawnTime = EnemySettings.spawnTime;
            
            // The world, trail and weapon are aligned once so they start in place, and the trail
            // is then switched off until SpawnEnemy.
            UpdateEnemyWorld();
            UpdateParticleBoost();
            Weapon.Update(0, world);
            particleBoost.Enabled = false;

        }

        public override EnemyType GetEnemyType()
        {
            return EnemyType.Tank;
        }
        public override void BoneResets()
        {
            return;
        }
        /////Spawning

        public override void SpawnEnemy()
        {
            Vector3 spawnPosition = position + 10f * forward;
            gameManager.AddAnimSprite(AnimSpriteType.Spawn, spawnPosition, 140f, 80f, 30f, DrawMode.Additive,0);
            particleBoost.Enabled = true;
            Weapon.ActivateWeaponParticles = true;
            HasSpawned = true;

            //do sound
            gameManager.GameEvent(EnemySettings.spawnEvent);
            gameManager.audioManager.Play3DCue("big_spawn", this);
        }

        /////Attack
        protected override void ControlEnemy(float elapsed)
        {
            // The weapon is updated with the world matrix from the previous step, before the new
            // position is taken.
            Weapon.Update(elapsed, world);
            Control.Update(elapsed);

            CalculatePosition(elapsed);
            CalculateSpin(elapsed); //spin
            CalculateDirection();

            //Tank Weapons
            WeaponControls(elapsed);

            //Tank Particles
            UpdateParticleBoost();
        }

        /////Death
        public override void Cleanup()
        {
            gameManager.AddAnimSprite(AnimSpriteType.ShipRed, position, 250f, 0f, 20f, DrawMode.AdditiveAndGlow,0);
            gameManager.AddParticleSystem(ParticleSystemType.CannonExplode, world);
            gameManager.audioManager.Play3DCue("ship_explode", this);

            Weapon.Cleanup();
            particleBoost.SetTotalTime(0f);

        }


        /////Drawing

        public override void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            if (IsAlive && HasSpawned)
            {
                gameManager.DrawScout(gd, EnemyModel, technique, cameraPosition, world, viewProjection, lights);
                Weapon.Draw(gd, technique, cameraPosition, viewProjection, lights);
            }
        }

        protected void CalculateDirection()
        {
            forward = new Vector3(-position.X, -position.Y, -position.Z);
            forward.Normalize();
            spinAxis = forward;
        }

        protected void CalculateSpin(float elapsed)
        {
            spin += (spinVel + addSpin) * elapsed;
        }

        protected void CalculatePosition(float elapsed)
        {
            // The tank does not integrate velocity itself; its position is whatever the controller
            // returns for this step.
            position = Control.GetPosition(elapsed);
        }

        protected void WeaponControls(float elapsed)
        {
            // While the weapon is charged and aimed near the player, the shot delay counts down
            // and addSpin winds up to 10 × (TankShotDelay − shotDelay). It peaks at 10 ×
            // TankShotDelay on the firing frame and falls back to 10 × elapsed on the next frame.
            if (Weapon.IsCharged())
            {
                // The target is the point opposite the weapon's forward at 80% of the player's
                // starting distance, and it must lie within 350 units of the player to count as
                // aimed.
                Vector3 ShotPosition = -Weapon.Forward * GameOptions.InitPlayerPosition.Length() * 0.8f; //Estimate player position from weapon forward
                if (Vector3.Distance(ShotPosition, gameManager.Player.Position) < 350f)
                {
                    //close enough to player shoot

                    //calculate shotDelay
                    shotDelay = MathHelper.Clamp(shotDelay - elapsed, 0, GameOptions.TankShotDelay);
                    addSpin = (GameOptions.TankShotDelay - shotDelay) * 10f;
                    if (shotDelay == 0)
                    {
                        Weapon.Fire(500f, ShotPosition);
                        shotDelay = GameOptions.TankShotDelay;
                    }
                }
                else
                {
                    //too far away, turn away
                    shotDelay = GameOptions.TankShotDelay;
                    // Out of range or still charging, the delay restarts and the extra spin decays
                    // by 10 per second, never below GameOptions.TankSpinVel or above 100.
                    addSpin = MathHelper.Clamp(addSpin - elapsed * 10f, GameOptions.TankSpinVel, 100f);
                }
            }
            else
            {
                //still charging
                shotDelay = GameOptions.TankShotDelay;
                addSpin = MathHelper.Clamp(addSpin - elapsed * 10f, GameOptions.TankSpinVel, 100f);
            }
        }

        
        private void UpdateParticleBoost()
        {
            // The trail is placed 9 units along forward, toward the origin, and rolled by -spin
            // about that axis. The axis passes through the origin and the tank, so the roll turns
            // the emitter without moving it.
            particleBoost.SetTransform(world * Matrix.CreateTranslation(forward.X * 9, forward.Y * 9, forward.Z * 9) * Matrix.CreateFromAxisAngle(forward, -spin));
            particleBoost.VelocityScale = 0.04f;
        }
        


    }
}
