/*
 * Holds the game's tuning values in one static class, grouped as times, player and screen, camera,
 * spin and shots, enemies, powerups and HUD layout. The Vector3 and Color entries are static
 * readonly because C# constants cannot hold those structs.
 */
using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    /// <summary>
    /// The game's tuning values in one place. Times are in seconds of game clock.
    /// </summary>
    public static class GameOptions
    {
        //***************
        //Times
        public const float InitRestartTime = 1f;
        public const float NoTutorialStartTime = 30f;
        public const float NeutralizerTutorialTime = 20f;
        public const float PowerupSpawnTime = 24f;
        public const float DeathTimeout = 3f;
        public const float BlasterChargeTime = 1.5f;
        public const float BlasterVibrationTime = 0.2f;
        public const float TankShotDelay = 3f;
        public const float TankChargeTime = 4f;
        public const float LevelSwitchDelay = 3f;

        //***************
        //Player and screen
        public static readonly Vector3 InitPlayerPosition = new Vector3(0, 0, 700);
        public const float CollisionBoxRadius = 30f;
        public const bool ResolutionOverride = false;
        public const int ResX = 1280;
        public const int ResY = 720;
        public const int MaxBonesPerModel = 64;

        //***************
        //Camera
        public static readonly Vector3 CameraViewOffset = Vector3.Zero;
        /// <summary>
        /// Read as ChaseCamera's DesiredPositionOffset, where +Z is behind the craft, this puts the
        /// camera 300 units behind and 50 above it. EditorOffset is twice as far back and four
        /// times as high.
        /// </summary>
        public static readonly Vector3 CameraOffset = new Vector3(0, 50, 300);
        public static readonly Vector3 CameraTargetOffset = new Vector3(0, 30, 0);
        public static readonly Vector3 EditorOffset = new Vector3(0, 200, 600);
        /// <summary>
        /// As ChaseCamera's Stiffness, Damping and Mass, these give a natural frequency of
        /// √(1800/50) = 6 rad/s and a damping ratio of 600 / (2·√(1800·50)) = 600 / 600 = 1, so the
        /// camera settles without overshoot.
        /// </summary>
        public const float CameraStiffness = 1800f;
        public const float CameraDamping = 600f;
        public const float CameraMass = 50f;
        /// <summary>
        /// With CameraDamping and CameraMass unchanged, this stiffness gives a damping ratio of 600
        /// / (2·√(600·50)) ≈ 1.73, so the editor camera trails more slowly and still does not
        /// overshoot.
        /// </summary>
        public const float EditorStiffness = 600f;

        //***************
        //Spin and shots
        public const float torque = 10f;
        public const float momentOI = 0.2f;
        public const float spinDrag = 0.98f;
        public const float frFactor = 0.01f;
        public const float BlasterVelocity = 800f;
        public const float BlasterEnergy = 0.2f;
        public const float NeutralizerEnergy = 0.3f;

        //***************
        //Enemies
        public const float QuarkEnergy = 0.5f;
        public const float ScoutEnergy = 0.5f;
        public const float LeaperEnergy = 1.5f;
        public const float TankEnergy = 2f;
        public const uint QuarkPoints = 100;
        public const uint ScoutPoints = 200;
        public const uint LeaperPoints = 300;
        public const uint TankPoints = 500;
        public const float QuarkInstability = 0.2f;
        public const float ScoutProjectileSpeed = 600f;
        public const float TankSpinVel = 2f;
        public const float TankScaleFactor = 1.5f;
        public const float TankAccelerationFactor = 0.5f;

        //***************
        //Powerups
        public const float powerupSpeed = 50f;
        public const int powerupSpeedRnd = 50;

        //***************
        //HUD, as fractions of the screen
        public const float posEnergyBarX = 0.05f;
        public const float posEnergyBarY = 0.05f;
        public const float negEnergyBarX = 0.05f;
        public const float negEnergyBarY = 0.09f;
        public const float posChargeBarX = 0.05f;
        public const float posChargeBarY = 0.13f;
        public const float negChargeBarX = 0.05f;
        public const float negChargeBarY = 0.15f;
        public const float stableBarX = 0.80f;
        public const float stableBarY = 0.05f;
        /// <summary>
        /// Color with three components sets alpha to 255, so these bar colours are fully opaque.
        /// </summary>
        public static readonly Color posEnergyBarColor = new Color(60, 120, 255);
        public static readonly Color negEnergyBarColor = new Color(255, 60, 60);
        public static readonly Color stableBarColor = new Color(255, 255, 120);
    }
}
