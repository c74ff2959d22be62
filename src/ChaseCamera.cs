using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    /// <summary>
    /// Camera that follows a craft on a damped spring.
    /// </summary>
    public class ChaseCamera
    {
        #region Chased object properties

        /// <summary>
        /// Position of the object being chased.
        /// </summary>
        public Vector3 ChasePosition;

        /// <summary>
        /// Direction the chased object is facing.
        /// </summary>
        public Vector3 ChaseDirection = Vector3.Forward;

        /// <summary>
        /// Chased object's up vector.
        /// </summary>
        public Vector3 Up = Vector3.Up;

        #endregion

        #region Desired camera positioning

        /// <summary>
        /// Desired camera position in the chased object's frame; +Z is behind it.
        /// </summary>
        public Vector3 DesiredPositionOffset;

        /// <summary>
        /// Look at point in the chased object's frame.
        /// </summary>
        public Vector3 LookAtOffset;

        #endregion

        #region Camera physics

        /// <summary>
        /// Spring constant, pulling the camera toward its desired position.
        /// </summary>
        public float Stiffness;

        /// <summary>
        /// Damping constant, slowing the camera's velocity.
        /// </summary>
        public float Damping;

        /// <summary>
        /// Mass of the camera body.
        /// </summary>
        public float Mass;

        Vector3 desiredPosition;
        Vector3 lookAt;
        Vector3 velocity;

        #endregion

        #region Current camera properties

        /// <summary>
        /// Position of the camera in world space.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
        }
        Vector3 position;

        /// <summary>
        /// View transform, looking from the camera toward the look at point.
        /// </summary>
        public Matrix View
        {
            get { return view; }
        }
        Matrix view;

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the world space desired position and look at point.
        /// </summary>
        private void UpdateWorldPositions()
        {
            Matrix transform = Matrix.Identity;
            transform.Forward = ChaseDirection;
            transform.Up = Up;
            transform.Right = Vector3.Normalize(Vector3.Cross(Up, ChaseDirection));

            desiredPosition = ChasePosition + Vector3.TransformNormal(DesiredPositionOffset, transform);
            lookAt = ChasePosition + Vector3.TransformNormal(LookAtOffset, transform);
        }

        /// <summary>
        /// Rebuilds the view matrix.
        /// </summary>
        private void UpdateMatrices()
        {
            view = Matrix.CreateLookAt(position, lookAt, Up);
        }

        /// <summary>
        /// Puts the camera at its desired position, at rest.
        /// </summary>
        public void Reset()
        {
            UpdateWorldPositions();

            velocity = Vector3.Zero;
            position = desiredPosition;

            UpdateMatrices();
        }

        /// <summary>
        /// Moves the camera one step of the spring toward its desired position.
        /// </summary>
        public void Update(float elapsedSeconds)
        {
            UpdateWorldPositions();

            Vector3 stretch = position - desiredPosition;
            Vector3 force = -Stiffness * stretch - Damping * velocity;

            Vector3 acceleration = force / Mass;
            velocity += acceleration * elapsedSeconds;
            position += velocity * elapsedSeconds;

            UpdateMatrices();
        }

        #endregion
    }
}
