using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BadAtomXNA
{
    /// <summary>
    /// One emitter and its particles, simulated on the CPU and drawn as one batch of
    /// camera-facing quads.
    /// </summary>
    public class ParticleSystem
    {
        static Random random = new Random();

        ParticleSystemType type;
        Particle[] particles;
        // Age of each particle in seconds; a particle is alive while its age is below life.
        float[] ages;
        int next;
        int live;
        float emitCount;

        float forwardBias;
        float radius;
        float life;
        float totalTime;
        float startSize, endSize;
        float minSpeed, maxSpeed;
        Vector4 startColor, endColor;
        Texture2D texture;
        Matrix transform;

        VertexPositionColorTexture[] vertices;
        short[] indices;

        /// <summary>
        /// False stops emitting; particles already alive finish their life.
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// Scales the speed of the particles emitted from now on.
        /// </summary>
        public float VelocityScale = 0.1f;

        /// <summary>
        /// True once the emitting time is over and every particle has died.
        /// </summary>
        public bool IsFinished { get { return totalTime <= 0 && live == 0; } }

        public ParticleSystem(ParticleSystemType type, int count, float forwardBias, float radius,
            float life, float totalTime, float startSize, float endSize, float minSpeed, float maxSpeed,
            Vector4 startColor, Vector4 endColor, Texture2D texture, DrawMode mode, Matrix transform)
        {
            this.type = type;
            this.forwardBias = forwardBias;
            this.radius = radius;
            this.life = life;
            this.totalTime = totalTime;
            this.startSize = startSize;
            this.endSize = endSize;
            this.minSpeed = minSpeed;
            this.maxSpeed = maxSpeed;
            this.startColor = startColor;
            this.endColor = endColor;
            this.texture = texture;
            this.transform = transform;

            particles = new Particle[count];
            ages = new float[count];
            for (int i = 0; i < count; i++)
            {
                particles[i] = new Particle(Vector3.Zero, Vector3.Zero, Vector2.Zero);
                ages[i] = life;
            }

            vertices = new VertexPositionColorTexture[count * 4];
            indices = new short[count * 6];
            for (int i = 0; i < count; i++)
            {
                vertices[i * 4].TextureCoordinate = new Vector2(0, 0);
                vertices[i * 4 + 1].TextureCoordinate = new Vector2(1, 0);
                vertices[i * 4 + 2].TextureCoordinate = new Vector2(1, 1);
                vertices[i * 4 + 3].TextureCoordinate = new Vector2(0, 1);
                indices[i * 6] = (short)(i * 4);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
        }

        public void SetTransform(Matrix transform)
        {
            this.transform = transform;
        }

        /// <summary>
        /// Sets how many more seconds the system emits.
        /// </summary>
        public void SetTotalTime(float time)
        {
            totalTime = time;
        }

        static Vector3 RandomUnit()
        {
            Vector3 v;
            do
            {
                v = new Vector3((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1);
            } while (v.LengthSquared() > 1 || v.LengthSquared() < 0.0001f);
            return Vector3.Normalize(v);
        }

        /// <summary>
        /// Starts one particle on the emitter: on a sphere of the radius for the bling field, on a
        /// ring of the radius around the forward axis for the others.
        /// </summary>
        void Emit()
        {
            Vector3 offset = RandomUnit();
            if (type != ParticleSystemType.BlingParticles)
            {
                offset -= Vector3.Dot(offset, transform.Forward) * transform.Forward;
                if (offset.LengthSquared() > 0.0001f)
                    offset.Normalize();
            }
            Vector3 direction = RandomUnit() + forwardBias * transform.Forward;
            if (direction.LengthSquared() > 0.0001f)
                direction.Normalize();
            float r = (float)random.NextDouble();
            float speed = MathHelper.Lerp(minSpeed, maxSpeed, r) * VelocityScale;

            Particle p = particles[next];
            p.position = transform.Translation + offset * radius;
            p.velocity = direction * speed;
            p.random = new Vector2(r, (float)random.NextDouble());
            ages[next] = 0;
            next = (next + 1) % particles.Length;
        }

        /// <summary>
        /// Emits at count/life particles a second while enabled and time remains, and moves the
        /// live particles.
        /// </summary>
        public void Update(float elapsed)
        {
            if (Enabled && totalTime > 0)
            {
                emitCount = Math.Min(emitCount + elapsed * particles.Length / life, particles.Length);
                while (emitCount >= 1)
                {
                    Emit();
                    emitCount -= 1;
                }
            }
            totalTime -= elapsed;

            live = 0;
            for (int i = 0; i < particles.Length; i++)
            {
                if (ages[i] < life)
                {
                    ages[i] += elapsed;
                    particles[i].position += particles[i].velocity * elapsed;
                    if (ages[i] < life)
                        live++;
                }
            }
        }

        /// <summary>
        /// Draws the live particles in one call with the effect the manager set up.
        /// </summary>
        public void Draw(GraphicsDevice gd, BasicEffect effect, Vector3 right, Vector3 up)
        {
            if (live == 0)
                return;
            int n = 0;
            for (int i = 0; i < particles.Length; i++)
            {
                if (ages[i] >= life)
                    continue;
                float t = ages[i] / life;
                float half = MathHelper.Lerp(startSize, endSize, t) * 0.5f;
                Color color = new Color(Vector4.Lerp(startColor, endColor, t));
                Vector3 p = particles[i].position;
                Vector3 r = right * half;
                Vector3 u = up * half;
                int v = n * 4;
                vertices[v].Position = p - r + u;
                vertices[v + 1].Position = p + r + u;
                vertices[v + 2].Position = p + r - u;
                vertices[v + 3].Position = p - r - u;
                vertices[v].Color = color;
                vertices[v + 1].Color = color;
                vertices[v + 2].Color = color;
                vertices[v + 3].Color = color;
                n++;
            }
            if (n == 0)
                return;
            effect.Texture = texture;
            effect.CurrentTechnique.Passes[0].Apply();
            gd.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, n * 4, indices, 0, n * 2);
        }
    }
}
