namespace BadAtomXNA
{
    /// <summary>
    /// Single player play, or the level editor.
    /// </summary>
    public enum GameMode
    {
        SinglePlayer,
        LevelCreation,
    }

    /// <summary>
    /// Describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    public enum EnemyType
    {
        Quark,
        Scout,
        Leaper,
        Tank,
    }

    public enum PowerupType
    {
        Negative,
        Positive,
    }

    public enum ProjectileType
    {
        Blaster,
        TankCannon,
    }

    /// <summary>
    /// GameManager.animatedSpriteFiles is indexed by these values, so the order must match it.
    /// </summary>
    public enum AnimSpriteType
    {
        Blaster,
        Missile,
        Ship,
        Spawn,
        Shield,
        ShipRed,
        BlasterRed,
    }

    /// <summary>
    /// The first five values index GameManager.particleTextures (see AddParticleSystem).
    /// </summary>
    public enum ParticleSystemType
    {
        ShipExplode,
        ShipTrail,
        MissileExplode,
        BlasterTrail,
        BlasterExplode,
        ShipExplodeRed,
        BlasterCharge,
        BlasterTrailNegative,
        BlasterExplodeNegative,
        BlasterChargeNegative,
        ThrustRing,
        BlingParticles,
        RugoidProjectile,
        RugoidProjectileBlue,
        Beam,
        TankThruster,
        CannonExplode,
    }

    public enum DrawMode
    {
        Additive,
        AdditiveAndGlow,
    }

    public enum RenderTechnique
    {
        NormalMapping,
        ViewMapping,
    }

    public enum FontType
    {
        Pescadero_16,
        Pescadero_12,
        Pescadero_8,
        Pescadero_7,
    }
}
