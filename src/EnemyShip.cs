using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BoxCollider;

namespace BadAtomXNA
{

     /// <summary>
    /// Important: Adjust the constructor of derived classes to add/remove the 
    /// enemy to the right linked list.
    /// </summary>
    public abstract class EnemyShip : CollisionTreeElemDynamic, IDisposable, IAudioEmitter, IComparable
    {
        protected Model EnemyModel;
        protected GameManager gameManager;
        protected LinkedList<Vector3> Path;
        protected LinkedListNode<Vector3> DesiredPosition;
        protected WaypointList PathSettings;
        protected Enemy EnemySettings;
        public CollisionBox CollideBox;

        //Enemy Rotation and position
        protected Vector3 position = Vector3.Zero;
        protected Vector3 forward = Vector3.Forward;
        protected Vector3 up = Vector3.Up;
        protected Vector3 right = Vector3.Right;
        protected Vector3 acceleration = Vector3.Zero;
        protected Vector3 velocity = Vector3.Zero;
        protected Matrix world;
        protected float scaleFactor = 1.0f;

        protected Vector3 spinAxis;
        protected float spin;
        protected float spinVel;
        protected float speed;
        /// <summary>
        /// A tiny positive start means a base ship dies from the first AddEnergy of -0.001 or less,
        /// unless a derived class sets more.
        /// </summary>
        protected float energy = 0.001f;
        /// <summary>
        /// CollisionAtPosition reports no hit until this is set.
        /// </summary>
        public bool HasSpawned;     //Has it spawned in the "spawning box"
        protected bool isAlive = true;

        /// <summary>
        /// Spawn time: used in other methods for sorting.
        /// </summary>
        protected float spawnTime;

        /// <summary>
        /// Points awarded when the enemy is destroyed.
        /// </summary>
        protected uint points;

        protected bool isPositive = true;


        public EnemyShip()
        {
        }

        #region Abstract methods
        public abstract void Reset();

        public abstract void SpawnEnemy();
        
        public abstract void BoneResets();

        protected abstract void ControlEnemy(float elapsed);

        public abstract void Cleanup();

        /// <summary>
        /// is neutral, good or evil?
        /// </summary>
        public abstract EnemyType GetEnemyType();
        
        /// <summary>
        /// Draws the enemny
        /// </summary>
        public abstract void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights);

        #endregion

        public Vector3 Position
        {
            get { return position; }
        }

        public Vector3 Acceleration
        {
            get { return acceleration; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
        }

        public Matrix Transform
        {
            get { return world; }
        }

        public Vector3 SpinAxis
        {
            get { return spinAxis; }
        }

        public float Spin
        {
            get { return spin; }
        }

        public Vector3 Forward
        {
            get { return forward; }
        }

        public Vector3 Up
        {
            get { return up; }
        }

        public Vector3 Right
        {
            get { return right; }
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        public float SpawnTime
        {
            get { return spawnTime; }
        }

        public bool IsPositive
        {
            get
            {
                return isPositive;
            }
        }

        /// <summary>
        /// Compares enemies by spawn time.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            // A non-EnemyShip argument throws InvalidCastException; ties return 0, and List.Sort
            // does not keep their order.
            EnemyShip enemy = (EnemyShip)obj;
            if (this.spawnTime > enemy.spawnTime)
            {
                return 1;
            }
            if (this.spawnTime < enemy.spawnTime)
            {
                return -1;
            }
            else
                return 0;
        }

        #region Update and PositionComputing methods
        /// <summary>
        /// Manages the movement of the enemy
        /// </summary>
        public void Update(float elapsed)
        {
            // ControlEnemy sets forward; right, then up, are rebuilt from it. Forward must never
            // be parallel to up, or the cross product is zero and normalising gives NaN.
            ControlEnemy(elapsed);

            UpdateRight();
            UpdateUp();
            UpdateEnemyWorld();
        }

        protected void SetWaypoints()
        {
            // Path, PathSettings and EnemySettings must already exist; derived classes provide
            // them.
            Path.Clear();
            Waypoint[] waypointList = PathSettings.Waypoints.ToArray();
            for (int i = 0; i < waypointList.Length; i++)
            {
                // The negate factors mirror the path, e.g. negateX of -1 turns (10, 0, 5) into
                // (-10, 0, 5).
                Vector3 path = new Vector3(waypointList[i].point.X * EnemySettings.negateX, waypointList[i].point.Y * EnemySettings.negateY, waypointList[i].point.Z * EnemySettings.negateZ);
                Path.AddLast(path);
            }
            // An empty waypoint list leaves DesiredPosition null.
            DesiredPosition = Path.First;
        }

        /// <summary>
        /// Figure out new right
        /// </summary>
        protected void UpdateRight()
        {
            // Must run before UpdateUp, which uses this new right.
            right = Vector3.Cross(forward, up);
            //You gotta normalize that
            right.Normalize();
        }

        /// <summary>
        /// Figure out new Up 
        /// </summary>
        protected void UpdateUp()
        {
            //This time, we need new right and direction
            up = Vector3.Cross(right, forward);            
            //You gotta normalize that
            up.Normalize();
        }


        /// <summary>
        /// Recalculate World Matrix, forward, up, than right as we use these to calculate it, and add translation
        /// </summary>
        protected void UpdateEnemyWorld()
        {
            world = Matrix.Identity;
            world.Forward = forward;
            world.Up = up;
            world.Right = right;

            // Row vectors, so a point is oriented first, then scaled, then spun about spinAxis,
            // which XNA expects to be unit length.
            world = world * Matrix.CreateScale(scaleFactor);
            world = world * Matrix.CreateFromAxisAngle(spinAxis, spin);

            // Set last so the translation is not scaled or rotated by the products above.
            world.Translation = position;
        }
        #endregion

        public void AddEnergy(float value)
        {           
            // Floored at 0, so overkill never goes negative, and a positive value adds energy.
            energy = Math.Max(0.0f, energy + value);

            
            // Using the negation of the effect created by the ion beam
            if (energy == 0.0f && isAlive)
            {
                // Score and the death event come once, in the call that brings energy to zero.
                isAlive = false;

                // Destroyed -score
                gameManager.Player.Score += points;

                gameManager.GameEvent(EnemySettings.deathEvent);
            }
        }

        // Collision detection

        public int CollisionAtPosition(Vector3 position)
        {
            // Only the ship's position is subtracted; its rotation, scale and spin are not applied
            // to the test point. 0 means hit, -1 means miss.
            if (HasSpawned == true && CollideBox.PointInside(position - Position))
            {
                return 0;
            }
            else
                return -1;
        }

        public bool IsDisposed { get { return this.isDisposed; } }

        private bool isDisposed = false;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                // The inherited box is nulled after disposal, so a second call skips it.
                if (this.box != null)
                {
                    this.box.Dispose();
                    this.box = null;
                }
                isDisposed = true;
            }
        }
    }
}
