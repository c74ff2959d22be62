using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
    /// <summary>
    /// Which game pad is the active one: InputManager reads that pad through it.
    /// </summary>
    public interface IGamePadStrategy
    {
        GamePadState GetActiveState();
        PlayerIndex GetActivePlayerIndex();
    }
}
