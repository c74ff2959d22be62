using Microsoft.Xna.Framework;

namespace BadAtomXNA
{
    /// <summary>
    /// Something that plays 3D sound: AudioManager reads where it is and how it moves.
    /// </summary>
    public interface IAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
