/*
 * Quark enemy that loops along its waypoint path, spins faster the nearer it is to the origin and
 * carries a particle trail colored by its charge. The constructor sets up collision, particles and
 * a seeded random source, then calls Reset, which places the quark at the first waypoint with the
 * trail off. SpawnEnemy shows it, enables the trail and lowers the player's stability set point.
 * Cleanup plays the explosion, restores the set point and ends the trail. Each frame ControlEnemy
 * steers, moves, spins and carries the trail along.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    public class Quark : EnemyShip
    {
        protected const float RotationRate = 1.5f;
        protected Random RandomNumber;

        ParticleSystem QuarkParticles;

        public Quark(GameManager gameManager, Model EnemyModel, WaypointList PathSettings, Enemy EnemySettings, bool isPositive)
        {
            this.gameManager = gameManager;
            this.EnemyModel = EnemyModel;
            this.PathSettings = PathSettings;
            this.EnemySettings = EnemySettings;
            this.isPositive = isPositive;

            // The box spans -collisionRadius to +collisionRadius, centered on the ship.
            CollideBox = new BoxCollider.CollisionBox(-EnemySettings.collisionRadius, EnemySettings.collisionRadius);

            if (isPositive)
            {
                QuarkParticles = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectileBlue, world);
            }
            else
            {
                QuarkParticles = gameManager.AddParticleSystem(ParticleSystemType.RugoidProjectile, world);
            }
            // The emitter's total time stays at this value until Cleanup sets it to zero.
            QuarkParticles.SetTotalTime(10000000000.0f);

            Path = new LinkedList<Vector3>();

            // Seeds from the spawn time in hundredths: spawnTime 2.5 gives seed 250. Quarks that
            // share a spawn time therefore get the same spin axis.
            RandomNumber = new Random((int)(EnemySettings.spawnTime * 100.0f));

            // Must come last, because Reset needs Path, RandomNumber and QuarkParticles to exist
            // already.
            Reset();
        }

        public override EnemyType GetEnemyType()
        {
            return EnemyType.Quark;
        }

        public override void BoneResets()
		{
        }

        public override void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
		{
            if (IsAlive && HasSpawned)
            {
                gameManager.DrawModel(gd, EnemyModel, technique, cameraPosition, world, viewProjection, lights);
            }
        }

        public override void Reset()
        {
            SetWaypoints();
            // Assumes SetWaypoints leaves at least one point in Path, since Path.First is null on
            // an empty list.
            position = Path.First.Value;

            spinAxis = GetRandomVector3();
            velocity = Vector3.Zero;
            acceleration = Vector3.Zero;
            forward = Vector3.Forward;
            up = Vector3.Up;
            right = Vector3.Right;
            spinVel = 0.5f;
            speed = EnemySettings.speed;
            energy = GameOptions.QuarkEnergy;
            points = GameOptions.QuarkPoints;
            spawnTime = EnemySettings.spawnTime;

            // The world matrix is rebuilt before UpdateParticles copies it, so the trail starts at
            // the reset position.
            UpdateEnemyWorld();
            UpdateParticles();

            // The trail stays off until SpawnEnemy enables it.
            QuarkParticles.Enabled = false;
        }

        public override void SpawnEnemy()
        {
            Vector3 spawnAnimPos = position + (forward * 10.0f);
            gameManager.AddAnimSprite(AnimSpriteType.Spawn, spawnAnimPos, 140.0f, 80.0f, 30.0f, DrawMode.Additive, 0);
            HasSpawned = true;
            gameManager.GameEvent(EnemySettings.spawnEvent);
            gameManager.audioManager.Play3DCue("ship_spawn", this);

            // Paired with Cleanup, which adds the same amount back.
            gameManager.Player.StableSetPoint -= GameOptions.QuarkInstability;

            QuarkParticles.Enabled = true;
        }

        protected override void ControlEnemy(float elapsed)
        {
            CalculateVelocity();
            CalculatePosition(elapsed);
            CalculateSpin(elapsed);
            UpdateParticles();
        }

        public override void Cleanup()
        {
            if (IsPositive)
            {
                gameManager.AddParticleSystem(ParticleSystemType.ShipExplode, world);
                gameManager.AddAnimSprite(AnimSpriteType.Ship, position, 100.0f, 0, 20.0f, DrawMode.AdditiveAndGlow, 0);
            }
            else
            {
                gameManager.AddAnimSprite(AnimSpriteType.ShipRed, position, 100.0f, 0, 20.0f, DrawMode.AdditiveAndGlow, 0);
                gameManager.AddParticleSystem(ParticleSystemType.ShipExplodeRed, world);
            }
            gameManager.audioManager.Play3DCue("ship_explode", this);

            gameManager.Player.StableSetPoint += GameOptions.QuarkInstability;

            QuarkParticles.SetTotalTime(0.0f);
        }

        protected void CalculateVelocity()
        {
            // Once DesiredPosition reaches the last node, the next call sends it back to the
            // first, so the ship loops without ever steering toward the last point. A point counts
            // as reached within 10 units. On that frame the target advances while the previous
            // velocity is kept.
            if (DesiredPosition != Path.Last)
            {
                if (Vector3.Distance(DesiredPosition.Value, position) >10)
                {
                    velocity = DesiredPosition.Value - position;
                    velocity.Normalize();
                    velocity *= speed;
                }
                else
                    DesiredPosition = DesiredPosition.Next;
            }
            else
            {
                DesiredPosition = Path.First;
            }
        }

        protected void CalculateSpin(float elapsed)
        {
            // The rate is inversely proportional to the distance from the origin: at 500 units it
            // is 5 per second, and at 250 units it is 10.
            spinVel = 2500.0f/Vector3.Distance(position, Vector3.Zero);
            spin += spinVel * elapsed;
        }


        protected void CalculatePosition(float elapsed)
        {
            if (Path.Count > 0)
            {
                // A simple Euler step at constant speed along the current direction.
                position += velocity * elapsed;
            }
        }

        protected void UpdateParticles()
        {
            QuarkParticles.SetTransform(world);
            QuarkParticles.VelocityScale = 0.0005f;
        }

        protected Vector3 GetRandomVector3()
        {
            // Components in -100..99 are normalized to a unit direction.
            Vector3 Result = new Vector3(RandomNumber.Next(-100, 100), RandomNumber.Next(-100, 100), RandomNumber.Next(-100, 100));
            Result.Normalize();

            return Result;
        }
    }
}
