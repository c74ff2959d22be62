/*
 * Drives the player's craft over a sphere around the origin and ties input, spin, firing,
 * stability, camera, audio listener and rumble to it. Each Update first tints the clear colour by
 * stability. While the ship is alive, it reads controls, integrates spin and tangential velocity,
 * projects the position back onto the sphere and rebuilds a frame that points at the centre. The
 * resulting world matrix then goes to the blasters, particles and chase camera. When energy
 * reaches zero, AddEnergy starts a death countdown; Update then only hides effects and counts
 * down, and plays the spawn effect on the frame the countdown reaches zero.
 */
using System;
using System.Linq;
using BoxCollider;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
    public class Ship : CollisionTreeElemDynamic, IDisposable
    {
        private const float rotationRate = 1.5f;

        private Model ShipModel;
        private GameManager gameManager;
        private InputManager ShipControl;

        private Matrix viewOffset;
        private ChaseCamera chaseCamera;

        private Vector3 LookAtDesired;

        private ParticleSystem particleBoost;
        private ParticleSystem RingOfFire;

        private EditorCursor Cursor;

        //blasters
        private Blasters ShipBlasters;
        private float firingRate = 0;
        /// <summary>
        /// The setters clamp both energies to 0..1. Firing only checks that an energy is above
        /// zero, while the neutralizer spends from both.
        /// </summary>
        private float positiveEnergy = 1f;
        private float negativeEnergy = 1f;

        //status
        private float stabilization = 1.0f, stablePoint = 1f;
        /// <summary>
        /// Starts just above zero so the ship is not dead from the outset, but any loss of at least
        /// 0.000001 through AddEnergy drives it to zero.
        /// </summary>
        private float energy = 0.000001f;
        public float vibrationTime = GameOptions.BlasterVibrationTime;

        //position & orientation
        private Vector3 position, direction;
        protected Vector3 up;
        private Vector3 right;
        public float atomicDrag = 0.97f;
        protected Vector3 UpVel, SideVel;
        protected Matrix world = new Matrix();
        protected float sphereRadius; //radius of sphere ship moves on
        /// <summary>
        /// spin is the roll angle passed to CreateFromAxisAngle, so it is in radians. torque is
        /// read from input every frame and drives spinVel.
        /// </summary>
        protected float spin = 0f, spinVel = 0f, torque = 0f;
        protected Vector2 LattLong;

        //death
        private float deadTime = 0.5f;

        //stats
        protected uint score = 0;
        protected uint shotsFired = 0;
        protected uint shotsLanded = 0;

        public EditorCursor EditCursor { get { return Cursor; } }
        public float FiringRate
        {
            // Once Update has run, firingRate is clamped to 0.1..1, so this returns 1 to 10;
            // before that it is 0, and float division gives positive infinity.
            get { return 1f / firingRate; } //used for determining processing to dole out to tank projectiles
        }
        public float PositiveEnergy
        {
            get { return positiveEnergy; }
            set
            {
                positiveEnergy = MathHelper.Clamp(value, 0, 1);
            }
        }
        public float NegativeEnergy
        {
            get { return negativeEnergy; }
            set
            {
                negativeEnergy = MathHelper.Clamp(value, 0, 1);
            }
        }
        public float PositiveCharge
        {
            get { return ShipBlasters.BlasterCharge; }
        }
        public float NegativeCharge
        {
            get { return ShipBlasters.BlasterChargeNegative; }
        }
        public float Stabilization
        {
            get { return stabilization; }
            set { stabilization = value; }
        }
        public float StableSetPoint
        {
            get { return stablePoint; }
            set { stablePoint = value; }
        }
        public Vector3 Position { get { return position; } }
        public Vector3 Direction { get { return direction; } }
        public Vector3 Up { get { return up; } }
        public Vector3 Right { get { return right; } }
        public Matrix Transform { get { return world; } }
        public float SphereRadius { get { return sphereRadius; } set { sphereRadius = value; } }
        public float Spin { get { return spin; } }
        public float SpinVelocity { get { return spinVel; } }

        public uint Score { get { return score; } set { score = value; } }
        public uint ShotsFired { get { return shotsFired; } }
        public uint ShotsLanded { get { return shotsLanded; } set { shotsLanded = value; } }

        public Ship(GameManager gameManager, Model ShipModel, float collisionRadius, Vector3 InitPosition)
        {
            viewOffset = Matrix.CreateTranslation(GameOptions.CameraViewOffset);
            LookAtDesired = GameOptions.CameraOffset;

            // world is still the zero matrix here; ShipBlasters.Update receives the real transform
            // on every live frame.
            ShipBlasters = new Blasters(gameManager, gameManager.projectileModels[0], world);

            this.gameManager = gameManager;
            this.ShipModel = ShipModel;
            // The camera has to exist before Reset, which calls chaseCamera.Reset. Only the
            // SinglePlayer and LevelCreation modes create a camera.
            InitializeCamera(gameManager.GameMode);
            
            sphereRadius = InitPosition.Length();
            box = new CollisionBox(-collisionRadius, collisionRadius);
            
            particleBoost = gameManager.AddParticleSystem(ParticleSystemType.ShipTrail, world);
            RingOfFire = gameManager.AddParticleSystem(ParticleSystemType.ThrustRing, world);
            particleBoost.SetTotalTime(10000000000f);
            RingOfFire.SetTotalTime(10000000000f);

            ShipControl = InputManager.GetInstance();

            Cursor = new EditorCursor(gameManager, gameManager.projectileModels[0]);

            Reset(InitPosition);
        }

        public void Reset(Vector3 InitPosition)
        {
            position = InitPosition;
            direction = Vector3.Forward;
            up = Vector3.Up;
            right = Vector3.Right;
            UpVel = Vector3.Zero;
            SideVel = Vector3.Zero;
            spin = 0f;
            spinVel = 0f;

            UpdateShipWorld();

            firingRate = 0;
            energy = 0.000001f;

            score = 0;
            shotsFired = 0;
            shotsLanded = 0;

            chaseCamera.Reset();
        }

        private void InitializeCamera(GameMode Mode)
        {
            // The two modes differ only in the camera's resting offset and stiffness. position is
            // still zero here, and UpdateCamera overwrites the chase position on every live frame.
            if (Mode == GameMode.SinglePlayer)
            {
                chaseCamera = new ChaseCamera();
                chaseCamera.ChasePosition = position;
                chaseCamera.DesiredPositionOffset = GameOptions.CameraOffset;
                chaseCamera.LookAtOffset = GameOptions.CameraTargetOffset;
                chaseCamera.Stiffness = GameOptions.CameraStiffness;
                chaseCamera.Damping = GameOptions.CameraDamping;
                chaseCamera.Mass = GameOptions.CameraMass;
            }
            else if (Mode == GameMode.LevelCreation)
            {
                chaseCamera = new ChaseCamera();
                chaseCamera.ChasePosition = position;
                chaseCamera.DesiredPositionOffset = GameOptions.EditorOffset;
                chaseCamera.LookAtOffset = GameOptions.CameraTargetOffset;
                chaseCamera.Stiffness = GameOptions.EditorStiffness;
                chaseCamera.Damping = GameOptions.CameraDamping;
                chaseCamera.Mass = GameOptions.CameraMass;
            }
            return;
        }

        public void Update(float elapsed)
        {
            // The clear colour is adjusted every frame, dead or alive. Above 0.2 stability it
            // fades down toward the manager's control level; at or below 0.2 it brightens toward
            // 150.
            if (stabilization > 0.2)
            {
                RestoreBackBuffer();
            }
            else
            {
                UnstableBackBuffer();
            }

            if (IsAlive)
            {
                HandleControls();
                UpdateVibration(elapsed);

                CalculateSpin(elapsed);
                CalculatePosition(elapsed);
                // Direction comes from the freshly moved position, and right and up are rebuilt
                // from it, so these three calls must follow CalculatePosition in this order.
                UpdateDirection();
                UpdateRight();
                UpdateUp();

                UpdateFiringRate();
                UpdateShipWorld();
                ShipBlasters.Update(elapsed, world, firingRate); //pass over fire rate

                UpdateAudioListener();

                if (gameManager.GameMode == GameMode.LevelCreation)
                    Cursor.Update(elapsed, world);

                UpdateParticleBoost();
                UpdateRingOfFire();
                UpdateStability(elapsed);
                UpdateCamera(elapsed);
            }
            else
            {
                DisableParticles();
                // Math.Max makes deadTime land exactly on 0, which is what IsAlive tests.
                // SpawnShip runs on that frame, and the live branch takes over from the next
                // frame.
                deadTime = Math.Max(0, deadTime - elapsed);
                if (IsAlive)
                {
                    SpawnShip();
                }
            }
        }

        protected void SpawnShip()
        {
            Vector3 spawnPosition = position + 10f * direction;

            gameManager.AddAnimSprite(AnimSpriteType.Spawn, spawnPosition, 140f, 80f, 30f, DrawMode.Additive,0);
            gameManager.AddParticleSystem(ParticleSystemType.ShipExplode, world);
            gameManager.PlaySound("big_spawn");
        }

        public void UpdateFiringRate()
        {
            // Faster spin in either direction lowers the value: if spinVel * frFactor is 0.3 the
            // result is 0.7, and at 0.9 or more it bottoms out at 0.1.
            firingRate = MathHelper.Clamp(1 - (Math.Abs(spinVel * GameOptions.frFactor)), 0.1f, 1f);
        }

        private void UpdateDirection()
        {
            direction = new Vector3(-position.X, -position.Y, -position.Z);
            direction.Normalize();
        }

        private void UpdateRight()
        {
            // Crossing the centre-pointing direction with the previous up, then right with
            // direction, keeps the three axes orthonormal as the ship moves over the sphere.
            right = Vector3.Cross(direction, up);
            right.Normalize();
        }

        private void UpdateUp()
        {
            up = Vector3.Cross(Right, direction);
            up.Normalize();
        }

        private void UpdateShipWorld()
        {
            world = Matrix.Identity;
            world.Forward = direction;
            world.Up = Up;
            world.Right = right;
            world.Translation = position;
            // The roll by spin is about direction, an axis through both the origin and the ship.
            // The translation lies on that axis, so it is unchanged and the model turns in place.
            world *= Matrix.CreateFromAxisAngle(direction, spin);
        }

        private void UpdateCamera(float elapsedTime)
        {
            // The look-at offset eases toward the right-stick target by 3 × elapsed of the gap
            // each frame. A 100-unit gap at elapsed 1/60 closes by 5 units, and easing stops once
            // the gap is within 5 units.
            if (Vector3.Distance(chaseCamera.LookAtOffset, LookAtDesired) > 5)
            {
                chaseCamera.LookAtOffset += (LookAtDesired - chaseCamera.LookAtOffset) * elapsedTime * 3;
            }

            chaseCamera.ChasePosition = position;
            chaseCamera.ChaseDirection = direction;
            chaseCamera.Up = Up;
            chaseCamera.Update(elapsedTime);
        }

        private void UpdateRingOfFire()
        {
            RingOfFire.Enabled = true;
            RingOfFire.VelocityScale = 0.0015f;
            // The ring gets a counter-roll of 0.95 × spin on top of world's own roll, so its net
            // roll is 0.05 × spin and it turns only slowly with the ship.
            RingOfFire.SetTransform(world * Matrix.CreateFromAxisAngle(direction, -spin * 0.95f));
        }

        private void UpdateParticleBoost()
        {
            particleBoost.Enabled = true;
            // The trail sits one unit outward from the ship, since direction points inward, and
            // the -spin roll cancels the ship's roll. Its speed grows with spin: spinVel 5 gives
            // 0.13.
            particleBoost.SetTransform(world * Matrix.CreateTranslation(-direction.X * 1, -direction.Y * 1, -direction.Z * 1) * Matrix.CreateFromAxisAngle(direction, -spin));
            particleBoost.VelocityScale = 0.08f + 0.01f * Math.Abs(spinVel);
        }

        private void UpdateVibration(float elapsed)
        {
            if (vibrationTime > 0)
            {
                // Rumble follows spin speed while the window started by the last shot lasts; after
                // vibrationTime runs out, both motors are set to zero every frame.
                SetVibration(Math.Abs(spinVel * 0.01f), 0.3f);
                vibrationTime = vibrationTime - elapsed;
            }
            else
                SetVibration(0, 0);
        }
        public void SetVibration(float rightMotor, float leftMotor)
        {
            PlayerIndex player = InputManager.GetInstance().CurrentPlayerIndex;
            GamePad.SetVibration(player, rightMotor, leftMotor);
        }
        public void StopVibration()
        {
            PlayerIndex player = InputManager.GetInstance().CurrentPlayerIndex;
            GamePad.SetVibration(player, 0, 0);
            vibrationTime = 0;
        }

        private void UpdateStability(float elapsed)
        {
            // Stability moves toward stablePoint at 0.1 per second and drops whenever it is at or
            // above that point, so it hovers around it. With the initial set point of 1, it stays
            // near 1.
            if (stabilization >= stablePoint)
                stabilization -= elapsed * 0.1f;
            else
                stabilization += elapsed * 0.1f;

            // While stabilization stays at or below 0, this branch runs on every frame, each time
            // clearing quarks and applying 100 damage at the origin.
            if (stabilization <= 0.0d)
            {
                gameManager.AddAnimSprite(AnimSpriteType.ShipRed, Vector3.Zero, 1500f, 0f, 30f, DrawMode.AdditiveAndGlow,0);
                gameManager.enemyManager.KillQuarks();
                gameManager.AddDamage(100f, Vector3.Zero);
            }
        }

        private void UpdateAudioListener()
        {
            gameManager.audioManager.Listener.Position = position;
            gameManager.audioManager.Listener.Forward = direction;
            gameManager.audioManager.Listener.Up = up;
            gameManager.audioManager.Listener.Velocity = SideVel + UpVel;
        }

        private void HandleControls()
        {
            ShipControl.BeginInputProcessing();
            // Auto-fire below uses only the sign of torque: negative with a full charge fires
            // negative shots, positive fires positive ones.
            torque = ShipControl.ControlSpinCounterClockwise() + ShipControl.ControlSpinClockwise();
            LattLong = ShipControl.CurrentState.padState.ThumbSticks.Left;

            // Keys override the left stick per axis and are checked in order, so holding A and D
            // gives 1, and holding W and S gives -1.
            if (ShipControl.CurrentState.keyState.IsKeyDown(Keys.A))
                LattLong.X = -1;
            if (ShipControl.CurrentState.keyState.IsKeyDown(Keys.D))
                LattLong.X = 1;
            if (ShipControl.CurrentState.keyState.IsKeyDown(Keys.W))
                LattLong.Y = 1;
            if (ShipControl.CurrentState.keyState.IsKeyDown(Keys.S))
                LattLong.Y = -1;


            if (negativeEnergy > 0)
            {
                // Firing checks energy but does not spend it. Both polarities can fire in the same
                // frame, and each shot adds to shotsFired and restarts the rumble window.
                if ((ShipBlasters.IsCharged() && torque < 0) || ShipControl.FireNegativePressed())
                {
                    ShipBlasters.FireNegative(GameOptions.BlasterVelocity + ShipBlasters.BlasterChargeNegative * 1000, Vector3.Zero);
                    shotsFired += 1;
                    vibrationTime = GameOptions.BlasterVibrationTime;
                }
            }
            if (positiveEnergy > 0)
            {
                if ((ShipBlasters.IsCharged() && torque > 0) || ShipControl.FirePositivePressed())
                {
                    ShipBlasters.FirePositive(GameOptions.BlasterVelocity + ShipBlasters.BlasterCharge * 1000, Vector3.Zero);
                    shotsFired += 1;
                    vibrationTime = GameOptions.BlasterVibrationTime;
                }
            }
            // The neutralizer is unavailable until the game clock passes the tutorial time. It
            // also needs both energies strictly above its cost; otherwise it only plays the
            // menu_change sound.
            if (ShipControl.DoNeutralizer() && gameManager.GameManagerTime > GameOptions.NeutralizerTutorialTime)
            {
                if (positiveEnergy > GameOptions.NeutralizerEnergy && negativeEnergy > GameOptions.NeutralizerEnergy)
                {
                    gameManager.KillQuarks();
                    positiveEnergy = MathHelper.Clamp(positiveEnergy - GameOptions.NeutralizerEnergy, 0, 1);
                    negativeEnergy = MathHelper.Clamp(negativeEnergy - GameOptions.NeutralizerEnergy, 0, 1);
                    // The white clear colour flashes the screen; while stable, RestoreBackBuffer
                    // then fades it by 2 per channel each frame.
                    gameManager.BackBufferColor = Color.White;
                    gameManager.PlaySound("neutralizer");
                }
                else
                {
                    gameManager.PlaySound("menu_change");
                }

            }

            // The right stick sets the camera look-at target: a stick at (1, 0) gives (-100, 30,
            // 0), and a centred stick gives (0, 30, 0).
            LookAtDesired = new Vector3(ShipControl.CurrentState.padState.ThumbSticks.Right.X * -100f, 30f + ShipControl.CurrentState.padState.ThumbSticks.Right.Y * 100f, 0);
            // The D-pad moves the camera back or forward by 100 along Z, stepping back only while
            // Z is below 500 and forward only while Z is above 100.
            if (ShipControl.IsButtonPressedDPadDown() && chaseCamera.DesiredPositionOffset.Z < 500)
                chaseCamera.DesiredPositionOffset += new Vector3(0, 0, 100f);
            if (ShipControl.IsButtonPressedDPadUp() && chaseCamera.DesiredPositionOffset.Z > 100)
                chaseCamera.DesiredPositionOffset -= new Vector3(0, 0, 100f);

            // In the editor the cursor reads the input after the ship in the same frame and ends
            // the processing itself; ending it here would leave the cursor no new presses.
            if (gameManager.GameMode != GameMode.LevelCreation)
                ShipControl.EndInputProcessing();
        }

        private void CalculateSpin(float elapsed)
        {
            // Spin mirrors the linear model: torque divided by momentOI accelerates it, and
            // spinDrag damps it once per frame rather than per second.
            spinVel += (torque / GameOptions.momentOI) * elapsed;
            spinVel *= GameOptions.spinDrag;
            spin += spinVel * elapsed;
        }

        private void CalculatePosition(float elapsed)
        {
            // A full stick deflection accelerates the ship 2000 units per second squared along the
            // current right or up axis.
            Vector3 SideAcceleration = right * LattLong.X * 2000f;
            Vector3 UpAcceleration = up * LattLong.Y * 2000f;
            SideVel += SideAcceleration * elapsed;
            UpVel += UpAcceleration * elapsed;
            SideVel *= atomicDrag;
            UpVel *= atomicDrag;
            position += SideVel * elapsed;
            position += UpVel * elapsed;
            // Velocity is not projected onto the surface, so the move can leave the sphere;
            // normalizing and scaling by sphereRadius returns the ship to its orbit radius.
            position.Normalize();
            position *= sphereRadius;
        }

        public Vector3 CameraPosition
        {
            get { return chaseCamera.Position; }
        }

        public Vector3 CameraDirection
        {
            get { return chaseCamera.ChaseDirection; }
        }

        public Matrix ViewMatrix
        {
            get { return chaseCamera.View; }
        }

        public Vector3 ViewUp
        {
            get { return chaseCamera.View.Up; }
        }

        public void AddEnergy(float value)
        {
            // Energy is clamped to 0..1, and a negative value deals damage: from 0.5,
            // AddEnergy(-0.7) gives 0 and starts the death timeout.
            energy = Math.Max(0, Math.Min(1, energy + value));

            if (energy == 0)
            {
                deadTime = GameOptions.DeathTimeout;
            }
        }

        public bool IsAlive { get { return deadTime == 0; } }

        public void DisableParticles()
        {
            RingOfFire.Enabled = false;
            particleBoost.Enabled = false;
            ShipBlasters.ParticlesEnabled = false;
        }

        public void Draw(GraphicsDevice gd, RenderTechnique technique, Vector3 cameraPosition, Matrix viewProjection, LightList lights)
        {
            gameManager.DrawModel(gd, ShipModel, technique, cameraPosition, world, viewProjection, lights);
            ShipBlasters.Draw(gd, technique, cameraPosition, viewProjection, lights);

            if (gameManager.GameMode == GameMode.LevelCreation)
                Cursor.Draw(gd, technique, cameraPosition, viewProjection, lights);
        }

        private void RestoreBackBuffer()
        {
            // Only the red channel is tested, but all three channels drop by 2 together, so the
            // colour fades evenly toward BackBufferControl; white goes from 255 to 253 the next
            // frame.
            if (gameManager.BackBufferColor.R > gameManager.BackBufferControl)
                gameManager.BackBufferColor = new Color((byte)(gameManager.BackBufferColor.R - 2), (byte)(gameManager.BackBufferColor.G - 2), (byte)(gameManager.BackBufferColor.B - 2));
        }

        private void UnstableBackBuffer()
        {
            // Runs while stability is at or below 0.2, lifting every channel by 1 per frame until
            // red reaches 150.
            if (gameManager.BackBufferColor.R < 150)
                gameManager.BackBufferColor = new Color((byte)(gameManager.BackBufferColor.R + 1), (byte)(gameManager.BackBufferColor.G + 1), (byte)(gameManager.BackBufferColor.B + 1));
        }

        #region Dispose
        public Boolean IsDisposed { get { return isDisposed; } }
        private Boolean isDisposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(Boolean disposing)
        {
            // Particle timers are zeroed on every call, even a repeated one.
            particleBoost.SetTotalTime(0f);
            RingOfFire.SetTotalTime(0f);
            if (disposing && !isDisposed)
            {
                if (this.box != null)
                {
                    this.box.Dispose();
                    this.box = null;
                }
                isDisposed = true;
            }
        }
        #endregion
    }
}
