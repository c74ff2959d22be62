// Stand-in for an Xbox 360 controller on PlayerIndex.One, for machines without a game pad. It is
// an SDL virtual game controller in this process, which MonoGame reads as a connected pad. It is
// attached only when the process starts with BADATOM_PAD_STANDIN=1. Keys the game does not read
// drive it: Y X G H = Y X A B, T B = Start Back, Q E = left/right trigger, Z C = left/right
// shoulder, R F V N = D-pad up/down/left/right, I K J L = right stick up/down/left/right.
// Tests drive it through the static methods.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BadAtomXNA
{
    /// <summary>
    /// A virtual game pad driven from keys each frame, or from code.
    /// </summary>
    public class GamePadStandIn : GameComponent
    {
        private const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)]
        private static extern void SDL_JoystickUpdate();

        /// <summary>
        /// The pad buttons in SDL's game controller button order (A is 0 ... D-pad right is 14).
        /// </summary>
        private static readonly Buttons[] sdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };

        /// <summary>
        /// The keys that stand for the buttons, pairwise with keyButtons.
        /// </summary>
        private static readonly Keys[] buttonKeys =
        {
            Keys.Y, Keys.X, Keys.G, Keys.H, Keys.T, Keys.B, Keys.Z, Keys.C, Keys.R, Keys.F, Keys.V, Keys.N,
        };
        private static readonly Buttons[] keyButtons =
        {
            Buttons.Y, Buttons.X, Buttons.A, Buttons.B, Buttons.Start, Buttons.Back,
            Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };
        private static readonly Keys[] analogKeys = { Keys.Q, Keys.E, Keys.I, Keys.K, Keys.J, Keys.L };

        private static IntPtr joystick;
        private KeyboardState lastKeys;

        private GamePadStandIn(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Attaches the stand-in when the environment variable BADATOM_PAD_STANDIN is 1.
        /// </summary>
        public static void AttachIfRequested(Game game)
        {
            if (Environment.GetEnvironmentVariable("BADATOM_PAD_STANDIN") == "1")
                Attach(game);
        }

        /// <summary>
        /// Connects the pad on PlayerIndex.One and adds the key polling to the game. Call it after
        /// the game is constructed (SDL is initialised then); a second call does nothing.
        /// </summary>
        public static void Attach(Game game)
        {
            if (joystick != IntPtr.Zero)
                return;
            int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            joystick = SDL_JoystickOpen(index);
            // MonoGame registers pads when it handles SDL's device-added event, which Game.Run does
            // every tick but RunOneFrame does not; registering it here connects it at once either
            // way (the later event finds it registered and is ignored).
            typeof(GamePad).Assembly.GetType("Microsoft.Xna.Framework.Input.Joystick")
                .GetMethod("AddDevice", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { index });
            ReleaseAll();
            game.Components.Add(new GamePadStandIn(game));
        }

        /// <summary>
        /// Holds down the given buttons.
        /// </summary>
        public static void Press(Buttons buttons)
        {
            SetButtons(buttons, 1);
        }

        /// <summary>
        /// Lets go of the given buttons.
        /// </summary>
        public static void Release(Buttons buttons)
        {
            SetButtons(buttons, 0);
        }

        /// <summary>
        /// Sets how far the triggers are pulled, 0 to 1.
        /// </summary>
        public static void SetTriggers(float left, float right)
        {
            // SDL maps a trigger axis from -32768 (released) to 32767 (fully pulled).
            SDL_JoystickSetVirtualAxis(joystick, 4, (short)(left * 65535f - 32768f));
            SDL_JoystickSetVirtualAxis(joystick, 5, (short)(right * 65535f - 32768f));
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Sets the right stick, -1 to 1 on each axis, up being positive Y as in XNA.
        /// </summary>
        public static void SetRightStick(Vector2 value)
        {
            SDL_JoystickSetVirtualAxis(joystick, 2, (short)(value.X * 32767f));
            SDL_JoystickSetVirtualAxis(joystick, 3, (short)(-value.Y * 32767f));
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Releases every button, trigger and stick.
        /// </summary>
        public static void ReleaseAll()
        {
            for (int i = 0; i < 4; i++)
                SDL_JoystickSetVirtualAxis(joystick, i, 0);
            SetTriggers(0f, 0f);
            Release((Buttons)~0);
        }

        private static void SetButtons(Buttons buttons, byte value)
        {
            for (int i = 0; i < sdlButtons.Length; i++)
            {
                if ((buttons & sdlButtons[i]) != 0)
                    SDL_JoystickSetVirtualButton(joystick, i, value);
            }
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Feeds the keys that went down or up since the last frame to the pad, so inputs set from
        /// code stay as they are while no key changes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            for (int i = 0; i < buttonKeys.Length; i++)
            {
                if (keys.IsKeyDown(buttonKeys[i]) && lastKeys.IsKeyUp(buttonKeys[i]))
                    Press(keyButtons[i]);
                else if (keys.IsKeyUp(buttonKeys[i]) && lastKeys.IsKeyDown(buttonKeys[i]))
                    Release(keyButtons[i]);
            }
            bool changed = false;
            foreach (Keys key in analogKeys)
                changed |= keys.IsKeyDown(key) != lastKeys.IsKeyDown(key);
            if (changed)
            {
                SetTriggers(Held(keys, Keys.Q), Held(keys, Keys.E));
                SetRightStick(new Vector2(Held(keys, Keys.L) - Held(keys, Keys.J),
                    Held(keys, Keys.I) - Held(keys, Keys.K)));
            }
            lastKeys = keys;
        }

        private static float Held(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) ? 1f : 0f;
        }
    }
}
