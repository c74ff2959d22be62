/*
 * Moves a shot in a straight line from where it was fired to its destination, timed by elapsed
 * seconds, and ends it on arrival or on a hit. A caller constructs it, may call SetTrail and
 * SetExplosion, then calls Update each frame until it returns false. Update moves the trail along
 * with the shot and tests for a hit on an enemy or on player 0. End spawns the impact particles
 * and, if SetExplosion was called, also the sprite, the sound and any splash damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// A shot that flies in a straight line from where it was fired to its destination. Player 0
    /// is the player's shot and hits enemies; player 1 is an enemy's shot and hits the player.
    /// </summary>
    public class Projectile
    {
        Model model;
        int player;
        float damage;
        Matrix rotation;
        Vector3 start, destination, position;
        float flightTime, time;

        /// <summary>
        /// Added to the straight-line position, e.g. the tank's sine spread.
        /// </summary>
        public Vector3 offset = Vector3.Zero;
        public bool IsPositive = true;

        ParticleSystem trail;
        Matrix trailOffset;

        bool hasExplosion;
        AnimSpriteType explosionType;
        float explosionRadius, explosionFrameRate, splashDamage, splashRadius;
        DrawMode explosionMode;
        string explosionCue;

        public Projectile(ProjectileType type, Model model, int player, float velocity, float damage,
            Matrix transform, Vector3 destination, RenderTechnique technique)
        {
            this.model = model;
            this.player = player;
            this.damage = damage;
            this.destination = destination;
            // The translation is cleared from rotation so that World can add the current position
            // each frame without moving the shot twice.
            start = position = transform.Translation;
            rotation = transform;
            rotation.Translation = Vector3.Zero;
            // Time to reach the destination; at least one frame's worth so the time is never 0.
            flightTime = System.Math.Max(Vector3.Distance(start, destination) / velocity, 0.001f);
        }

        /// <summary>
        /// 0 when fired, 1 at the destination.
        /// </summary>
        public float NormalizedTime { get { return MathHelper.Clamp(time / flightTime, 0, 1); } }

        /// <summary>
        /// Places the trail at once, so it is already at the shot before the first Update.
        /// </summary>
        public void SetTrail(ParticleSystem trail, Matrix offset)
        {
            this.trail = trail;
            trailOffset = offset;
            trail.SetTransform(trailOffset * World);
        }

        public void SetExplosion(AnimSpriteType type, float radius, float frameRate, DrawMode mode)
        {
            // With zero splash damage and a null cue, End skips both the sound and the splash.
            SetExplosion(type, radius, frameRate, mode, 0, 0, null);
        }

        public void SetExplosion(AnimSpriteType type, float radius, float frameRate, DrawMode mode,
            float splashDamage, float splashRadius, string cue)
        {
            hasExplosion = true;
            explosionType = type;
            explosionRadius = radius;
            explosionFrameRate = frameRate;
            explosionMode = mode;
            this.splashDamage = splashDamage;
            this.splashRadius = splashRadius;
            explosionCue = cue;
        }

        Matrix World
        {
            // Orientation is applied first and translation last, in XNA's row-vector order.
            get { return rotation * Matrix.CreateTranslation(position); }
        }

        /// <summary>
        /// Moves the shot and tests what it struck. Returns false once it has ended.
        /// </summary>
        public bool Update(float elapsed, GameManager gameManager)
        {
            time += elapsed;
            // The offset is added after the Lerp, so it is not scaled by time. Example: start
            // (0,0,0), destination (10,0,0), flightTime 2 and time 1 give NormalizedTime 0.5, so
            // the position is (5,0,0) plus offset.
            position = Vector3.Lerp(start, destination, NormalizedTime) + offset;
            if (trail != null)
                trail.SetTransform(trailOffset * World);

            // The hit direction runs from start to destination, so the offset does not bend it. A
            // zero vector is left as it is, because normalizing it would give NaN.
            Vector3 direction = destination - start;
            if (direction != Vector3.Zero)
                direction.Normalize();

            // Reaching the destination ends the shot even without a hit, so the impact effects
            // still play there.
            bool ended = NormalizedTime >= 1;
            // Any player value other than 0 counts as an enemy shot, and it hits only when player
            // 0 is at the position.
            if (player == 0)
            {
                EnemyShip enemy = gameManager.enemyManager.EnemyCollision(position);
                if (enemy != null)
                {
                    gameManager.AddDamage2Enemy(enemy, damage, direction);
                    ended = true;
                }
            }
            else if (gameManager.GetPlayerAtPosition(position) == 0)
            {
                gameManager.AddDamage(damage, direction);
                ended = true;
            }

            if (ended)
                End(gameManager);
            return !ended;
        }

        void End(GameManager gameManager)
        {
            if (trail != null)
                trail.SetTotalTime(0);
            // The burst always spawns, using World so that it takes the shot's orientation.
            gameManager.AddParticleSystem(IsPositive ? ParticleSystemType.BlasterExplode : ParticleSystemType.BlasterExplodeNegative, World);
            // Without SetExplosion, the shot stops after the burst.
            if (!hasExplosion)
                return;
            gameManager.AddAnimSprite(explosionType, position, explosionRadius, 0, explosionFrameRate, explosionMode, player);
            if (explosionCue != null)
                gameManager.PlaySound(explosionCue);
            // Splash damage is applied only when it is positive.
            if (splashDamage > 0)
                gameManager.AddDamageSplash(player, splashDamage, position, splashRadius);
        }

        public void Draw(GameManager gameManager, GraphicsDevice gd, RenderTechnique technique,
            Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            gameManager.DrawModel(gd, model, technique, cameraPosition, World, viewProjection, lights);
        }
    }
}
