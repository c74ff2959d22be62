#region File Description
//-----------------------------------------------------------------------------
// InputManager.cs
// 
// Implements strategy pattern so the game can use a Player 1,2,3, or 4 as 
// the active gamepad.
//-----------------------------------------------------------------------------
#endregion
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
    /// <summary>
    /// A strategy object for Player One.
    /// </summary>
    public class PlayerOneActive : IGamePadStrategy
    {
        /// <summary>
        /// Each strategy is fixed to one PlayerIndex and polls the pad live on every call.
        /// </summary>
        public GamePadState GetActiveState()
        {
            return GamePad.GetState(PlayerIndex.One);
        }
        public PlayerIndex GetActivePlayerIndex()
        {
            return PlayerIndex.One;
        }
    }
    /// <summary>
    /// A strategy object for Player Two.
    /// </summary>
    public class PlayerTwoActive : IGamePadStrategy
    {
        public GamePadState GetActiveState()
        {
            return GamePad.GetState(PlayerIndex.Two);
        }
        public PlayerIndex GetActivePlayerIndex()
        {
            return PlayerIndex.Two;
        }
    }
    /// <summary>
    /// A strategy object for Player Three.
    /// </summary>
    public class PlayerThreeActive : IGamePadStrategy
    {
        public GamePadState GetActiveState()
        {
            return GamePad.GetState(PlayerIndex.Three);
        }
        public PlayerIndex GetActivePlayerIndex()
        {
            return PlayerIndex.Three;
        }
    }
    /// <summary>
    /// A strategy object for Player Four.
    /// </summary>
    public class PlayerFourActive : IGamePadStrategy
    {
        public GamePadState GetActiveState()
        {
            return GamePad.GetState(PlayerIndex.Four);
        }
        public PlayerIndex GetActivePlayerIndex()
        {
            return PlayerIndex.Four;
        }
    }
    /// <summary>
    /// A record of a GamePad Input and Keyboard Input.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// The current state of the GamePad.
        /// </summary>
        public GamePadState padState;
        /// <summary>
        /// The current state of the KeyBoard.
        /// </summary>
        public KeyboardState keyState;
        /// <summary>
        /// The current gamepad strategy in use.
        /// </summary>
        public IGamePadStrategy CurrentPad;

        /// <summary>
        /// Constructor for an inputState object.
        /// </summary>
        /// <param name="PadStrategy">A player one, two, three, or four strategy object.</param>
        public InputState(IGamePadStrategy PadStrategy)
        {
            // These defaults are overwritten straight away by GetInput below, so a new InputState
            // already holds a real snapshot.
            padState = new GamePadState();
            keyState = new KeyboardState();
            CurrentPad = PadStrategy;
            this.GetInput();
        }
        /// <summary>
        /// Retreives input from the devices.
        /// </summary>
        public void GetInput()
        {
            // GamePadState and KeyboardState are structs, so these fields hold a fixed copy until
            // the next GetInput.
            padState = this.CurrentPad.GetActiveState();
            keyState = Keyboard.GetState();
        }
        /// <summary>
        /// Copies input information from another state to this state.
        /// </summary>
        /// <param name="state">The input state to be copied.</param>
        public void CopyInput(InputState state)
        {
            // Only the device snapshots are copied, not CurrentPad. lastState keeps its player one
            // strategy, and only its snapshots are read.
            padState = state.padState;
            keyState = state.keyState;
        }
        /// <summary>
        /// Gets the current gamepad state.
        /// </summary>
        /// <returns>A gamepad state descibing the gamepad state.</returns>
        public GamePadState GetPadState()
        {
            // This polls the pad live, unlike padState, so it can differ from the snapshot that
            // the press checks compare.
            return this.CurrentPad.GetActiveState();
        }
    }
    /// <summary>
    /// A Singleton class that manages game inputs.
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// The state of the current input snapshot.
        /// </summary>
        private InputState currentState;
        /// <summary>
        /// The state of the previous input snapshot.
        /// </summary>
        private InputState lastState;
        /// <summary>
        /// The instance of this class for singleton purposes.
        /// </summary>
        private static InputManager Singleton;
        /// <summary>
        /// Gets the instance of the inputmanager class.
        /// </summary>
        /// <returns>A input manager instance to interact with.</returns>
        public static InputManager GetInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // instance.
            if (Singleton == null)
                Singleton = new InputManager();
            return Singleton;
        }
        /// <summary>
        /// Private constructor for this class.
        /// </summary>
        private InputManager()
        {

           // Both states start on player one until SetActiveGamePad is called.
           currentState = new InputState(new PlayerOneActive());
           lastState = new InputState(new PlayerOneActive());

        }
        /// <summary>
        /// Sets the active gamepad for input reading purposes.
        /// </summary>
        /// <param name="Player">A player index for passing player to player.</param>
        public void SetActiveGamePad(PlayerIndex Player)
        {

            if (Player == PlayerIndex.One)
            {
                // Only currentState is replaced. On the first frame after a switch, the press
                // checks compare the new pad against the last snapshot taken from the old pad.
                currentState = new InputState(new PlayerOneActive());
            }
            else if (Player == PlayerIndex.Two)
            {
                currentState = new InputState(new PlayerTwoActive());
            }
            else if (Player == PlayerIndex.Three)
            {
                currentState = new InputState(new PlayerThreeActive());
            }
            else if (Player == PlayerIndex.Four)
            {
                currentState = new InputState(new PlayerFourActive());
            }
        }
        /// <summary>
        /// Reads the input from the input device.
        /// </summary>
        public void BeginInputProcessing()
        {
            // Each frame the calls must run in order: BeginInputProcessing, then the queries, then
            // EndInputProcessing.
            currentState.GetInput();   
        }
        /// <summary>
        /// Assigns the last state to the current state.
        /// </summary>
        public void EndInputProcessing()
        {
            // If this is skipped, lastState never advances, and every press check stays true for
            // as long as the input is held.
            lastState.CopyInput(currentState);
        }
        /// <summary>
        /// Gets a reference to the current Input State.
        /// </summary>
        public InputState CurrentState { get { return currentState; } }
        /// <summary>
        /// Gets a reference to the last Input State.
        /// </summary>
        public InputState LastState { get { return lastState; } }
        /// <summary>
        /// Gets the gamepad state of the active gamepad.
        /// </summary>
        public GamePadState CurrentPadState { get { return currentState.GetPadState(); } }
        /// <summary>
        /// Gets the player index of the currently active gamepad object.
        /// </summary>
        public PlayerIndex CurrentPlayerIndex { get { return currentState.CurrentPad.GetActivePlayerIndex(); } }
        /// <summary>
        /// Gets if a key is down this snapshot for a particular Player.
        /// </summary>
        /// <param name="player">A player.</param>
        /// <param name="key">A KeyBoard Key.</param>
        /// <returns>True if the key is down on this snapshot, false otherwise.</returns>
        public bool IsKeyDown(int player, Keys key)
        {
            // The player argument is ignored, because every player reads the same keyboard.
            return currentState.keyState.IsKeyDown(key);
        }
        /// <summary>
        /// Gets if a key is pressed this snapshot for a particular player.
        /// </summary>
        /// <param name="player">A player.</param>
        /// <param name="key">A keyboard key.</param>
        /// <returns>True if the key has been pressed this snapshot, false otherwise.</returns>
        public bool IsKeyPressed(int player, Keys key)
        {
            // A press is down in this snapshot and up in the last one, so it is true for one frame
            // per press.
            return currentState.keyState.IsKeyDown(key) &&
                lastState.keyState.IsKeyUp(key);
        }
        
        /// <summary>
        /// Gets the gamepad vector of the left stick.
        /// </summary>
        /// <returns>A vector of the left stick of the active gamepad.</returns>
        public Vector2 LeftStick()
        {
            return currentState.padState.ThumbSticks.Left;
        }
        /// <summary>
        /// Gets the gamepad vector of the right stick.
        /// </summary>
        /// <returns>A vector of the right stick of the active gamepad.</returns>
        public Vector2 RightStick()
        {
            return currentState.padState.ThumbSticks.Right;
        }
        /// <summary>
        /// Determines if the left trigger has just pressed.
        /// </summary>
        /// <returns>True if the left trigger has been pressed, false otherwise.</returns>
        public bool IsTriggerPressedLeft()
        {
            // The trigger only counts as pressed when it rises from exactly 0. Letting it go
            // partway and squeezing again does not fire.
            if (currentState.padState.Triggers.Left > 0)
            {
                return lastState.padState.Triggers.Left == 0;
            }
            return false;
        }
        /// <summary>
        /// Determines if the right trigger has just pressed.
        /// </summary>
        /// <returns>True if the right trigger has been pressed, false otherwise.</returns>
        public bool IsTriggerPressedRight()
        {
            if (currentState.padState.Triggers.Right > 0)
            {
                return lastState.padState.Triggers.Right == 0;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed back.
        /// </summary>
        /// <returns>True if that player has pressed back, false otherwise.</returns>
        public bool IsButtonPressedBack()
        {
            // Each button check is true only on the frame it changes from Released to Pressed.
            if (currentState.padState.Buttons.Back == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.Back == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed start.
        /// </summary>
        /// <returns>True if that player has pressed start, false otherwise.</returns>
        public bool IsButtonPressedStart()
        {
            if (currentState.padState.Buttons.Start == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.Start == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed Left DPad.
        /// </summary>
        /// <returns>True if that player has pressed Left DPad, false otherwise.</returns>
        public bool IsButtonPressedDPadLeft()
        {
            if (currentState.padState.DPad.Left == ButtonState.Pressed)
            {
                return lastState.padState.DPad.Left == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed Right DPad.
        /// </summary>
        /// <returns>True if that player has pressed Right DPad, false otherwise.</returns>
        public bool IsButtonPressedDPadRight()
        {
            if (currentState.padState.DPad.Right == ButtonState.Pressed)
            {
                return lastState.padState.DPad.Right == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed Up DPad.
        /// </summary>
        /// <returns>True if that player has pressed Up DPad, false otherwise.</returns>
        public bool IsButtonPressedDPadUp()
        {
            if (currentState.padState.DPad.Up == ButtonState.Pressed)
            {
                return lastState.padState.DPad.Up == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed Down DPad.
        /// </summary>
        /// <returns>True if that player has pressed Down DPad, false otherwise.</returns>
        public bool IsButtonPressedDPadDown()
        {
            if (currentState.padState.DPad.Down == ButtonState.Pressed)
            {
                return lastState.padState.DPad.Down == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed A.
        /// </summary>
        /// <returns>True if that player has pressed A, false otherwise.</returns>
        public bool IsButtonPressedA()
        {
            if (currentState.padState.Buttons.A == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.A == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed B.
        /// </summary>
        /// <returns>True if that player has pressed B, false otherwise.</returns>
        public bool IsButtonPressedB()
        {
            if (currentState.padState.Buttons.B == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.B == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed X.
        /// </summary>
        /// <returns>True if that player has pressed X, false otherwise.</returns>
        public bool IsButtonPressedX()
        {
            if (currentState.padState.Buttons.X == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.X == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed Y.
        /// </summary>
        /// <returns>True if that player has pressed Y, false otherwise.</returns>
        public bool IsButtonPressedY()
        {
            if (currentState.padState.Buttons.Y == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.Y == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed LeftShoulder.
        /// </summary>
        /// <returns>True if that player has pressed LeftShoulder, false otherwise.</returns>
        public bool IsButtonPressedLeftShoulder()
        {
            if (currentState.padState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.LeftShoulder == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed RightShoulder.
        /// </summary>
        /// <returns>True if that player has pressed RightShoulder, false otherwise.</returns>
        public bool IsButtonPressedRightShoulder()
        {
            if (currentState.padState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.RightShoulder == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed LeftStick.
        /// </summary>
        /// <returns>True if that player has pressed LeftStick, false otherwise.</returns>
        public bool IsButtonPressedLeftStick()
        {
            if (currentState.padState.Buttons.LeftStick == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.LeftStick == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed RightStick.
        /// </summary>
        /// <returns>True if that player has pressed RightStick, false otherwise.</returns>
        public bool IsButtonPressedRightStick()
        {
            if (currentState.padState.Buttons.RightStick == ButtonState.Pressed)
            {
                return lastState.padState.Buttons.RightStick == ButtonState.Released;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed LeftStickUp.
        /// </summary>
        /// <returns>True if that player has pressed LeftStickUp, false otherwise.</returns>
        public bool IsButtonPressedLeftStickUp()
        {
            // Stick directions act as buttons with a 0.5 threshold. For example, Y moving from 0.4
            // to 0.6 fires once, and it fires again only after dropping back to 0.5 or below.
            if (currentState.padState.ThumbSticks.Left.Y > 0.5f)
            {
                return lastState.padState.ThumbSticks.Left.Y <= 0.5f;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed LeftStickDown.
        /// </summary>
        /// <returns>True if that player has pressed LeftStickDown, false otherwise.</returns>
        public bool IsButtonPressedLeftStickDown()
        {
            // The comparison is strict, so a reading of exactly -0.5 does not count as down.
            if (currentState.padState.ThumbSticks.Left.Y < -0.5f)
            {
                return lastState.padState.ThumbSticks.Left.Y >= -0.5f;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed LeftStickLeft.
        /// </summary>
        /// <returns>True if that player has pressed LeftStickLeft, false otherwise.</returns>
        public bool IsButtonPressedLeftStickLeft()
        {
            if (currentState.padState.ThumbSticks.Left.X < -0.5f)
            {
                return lastState.padState.ThumbSticks.Left.X >= -0.5f;
            }
            return false;
        }
        /// <summary>
        /// Determines if the active player has just pressed LeftStickRight.
        /// </summary>
        /// <returns>True if that player has pressed LeftStickRight, false otherwise.</returns>
        public bool IsButtonPressedLeftStickRight()
        {
            if (currentState.padState.ThumbSticks.Left.X > 0.5f)
            {
                return lastState.padState.ThumbSticks.Left.X <= 0.5f;
            }
            return false;
        }
        /// <summary>
        /// Checks for the fire negative button being pressed.
        /// </summary>
        /// <returns>true if the fire negative is pressed.</returns>
        public bool FireNegativePressed()
        {
            // Fire negative maps to the left trigger and fire positive to the right, with the same
            // press-from-zero rule.
            return this.IsTriggerPressedLeft();
        }
        /// <summary>
        /// Checks for the fire positive button being pressed.
        /// </summary>
        /// <returns>true if the fire positive is pressed.</returns>
        public bool FirePositivePressed()
        {
            return this.IsTriggerPressedRight();
        }
        /// <summary>
        /// Checks whether both shoulder buttons have just been pressed together.
        /// </summary>
        public bool DoNeutralizer()
        {
            // Both shoulders must be held now, with at least one of them up in the last snapshot.
            // Pressing them in either order fires once, on the frame the second one goes down, and
            // holding both does not repeat.
            if (this.CurrentState.padState.Buttons.RightShoulder == ButtonState.Pressed &&
                this.CurrentState.padState.Buttons.LeftShoulder == ButtonState.Pressed &&
                (this.LastState.padState.Buttons.RightShoulder == ButtonState.Released ||
                this.LastState.padState.Buttons.LeftShoulder == ButtonState.Released))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the counter-clockwise spin from the left trigger.
        /// </summary>
        public float ControlSpinCounterClockwise()
        {
            // This reads the current snapshot with no press check, so spin is continuous while the
            // trigger is held. For example, a trigger at 0.5 with a torque of 10 gives -5.
            return this.CurrentState.padState.Triggers.Left * -GameOptions.torque;
        }
        /// <summary>
        /// The right trigger gives the same magnitude with a positive sign, so a full squeeze gives
        /// exactly GameOptions.torque.
        /// </summary>
        public float ControlSpinClockwise()
        {
            return this.CurrentState.padState.Triggers.Right * GameOptions.torque;
        }
    }
}
