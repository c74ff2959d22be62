using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BadAtomXNA.Tests
{
    [Collection("Game")]
    public class InputTests
    {
        /// <summary>
        /// The import is bound to the SDL2 library's Linux file name, so that library must be
        /// loadable under that name.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        /// <summary>
        /// Moves the stand-in pad's left stick up (positive) or down, which its API leaves out.
        /// </summary>
        static void SetLeftStickY(float y)
        {
            IntPtr joystick = (IntPtr)typeof(GamePadStandIn).GetField("joystick", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // Axis 1 is the left stick's Y, and SDL counts down as positive, hence the sign flip.
            // A y of 0.8 gives -26213.
            SDL_JoystickSetVirtualAxis(joystick, 1, (short)(-y * 32767f));
            // The stand-in's own calls flush the axis to the pad state.
            GamePadStandIn.Release(0);
        }

        /// <summary>
        /// One frame of the ship's input: read the pad, ask, keep the snapshot as the last one.
        /// </summary>
        static bool Poll(Func<InputManager, bool> query)
        {
            // Presses are found by comparing this frame's snapshot with the last one, so each
            // query needs begin and end around it.
            InputManager input = InputManager.GetInstance();
            input.BeginInputProcessing();
            bool result = query(input);
            input.EndInputProcessing();
            return result;
        }

        [Fact]
        public void PadPressesCountOnlyOnTheFrameTheyGoDown()
        {
            GameHarness.Reset();
            InputManager.GetInstance().SetActiveGamePad(PlayerIndex.One);
            // A first poll with nothing held makes the next press count as new.
            Poll(i => false);

            GamePadStandIn.Press(Buttons.A);
            Assert.True(Poll(i => i.IsButtonPressedA()));
            // The button is still held on the second frame, so it is not pressed again.
            Assert.False(Poll(i => i.IsButtonPressedA()));
            GamePadStandIn.Release(Buttons.A);
            Assert.False(Poll(i => i.IsButtonPressedA()));

            // A trigger fires when it leaves 0, not when it is squeezed again from partway.
            GamePadStandIn.SetTriggers(0.8f, 0);
            Assert.True(Poll(i => i.FireNegativePressed()));
            GamePadStandIn.SetTriggers(0.3f, 0);
            Assert.False(Poll(i => i.FireNegativePressed()));
            GamePadStandIn.SetTriggers(0.9f, 0.9f);
            Assert.False(Poll(i => i.FireNegativePressed()));
            GamePadStandIn.SetTriggers(0, 0);
            Assert.False(Poll(i => i.FireNegativePressed() || i.FirePositivePressed()));
            // From 0, even a light 0.3 counts.
            GamePadStandIn.SetTriggers(0, 0.3f);
            Assert.True(Poll(i => i.FirePositivePressed()));

            // The neutralizer needs both shoulders, firing when either one is the new one.
            GamePadStandIn.Press(Buttons.LeftShoulder);
            Assert.False(Poll(i => i.DoNeutralizer()));
            GamePadStandIn.Press(Buttons.RightShoulder);
            Assert.True(Poll(i => i.DoNeutralizer()));
            Assert.False(Poll(i => i.DoNeutralizer()));
            GamePadStandIn.Release(Buttons.LeftShoulder);
            Assert.False(Poll(i => i.DoNeutralizer()));
            // Pressing one shoulder again while the other is held fires once more.
            GamePadStandIn.Press(Buttons.LeftShoulder);
            Assert.True(Poll(i => i.DoNeutralizer()));
            GamePadStandIn.ReleaseAll();
            // Released and polled so that later tests begin from a released snapshot.
            Poll(i => false);
        }

        /// <summary>
        /// Sticks count only when strictly past 0.5 and only when the last frame was not. Triggers
        /// count only when the last frame was exactly 0.
        /// </summary>
        [Theory]
        [InlineData("IsButtonPressedLeftStickUp", 0.5f, 0.51f, true)]
        [InlineData("IsButtonPressedLeftStickUp", 0.4f, 0.5f, false)]
        [InlineData("IsButtonPressedLeftStickUp", 0.51f, 1f, false)]
        [InlineData("IsButtonPressedLeftStickDown", -0.5f, -0.51f, true)]
        [InlineData("IsButtonPressedLeftStickDown", -0.4f, -0.5f, false)]
        [InlineData("IsButtonPressedLeftStickLeft", -0.5f, -0.51f, true)]
        [InlineData("IsButtonPressedLeftStickLeft", -0.4f, -0.5f, false)]
        [InlineData("IsButtonPressedLeftStickRight", 0.5f, 0.51f, true)]
        [InlineData("IsButtonPressedLeftStickRight", 0.4f, 0.5f, false)]
        [InlineData("IsTriggerPressedLeft", 0f, 0.01f, true)]
        [InlineData("IsTriggerPressedLeft", 0.01f, 1f, false)]
        [InlineData("IsTriggerPressedRight", 0f, 0.01f, true)]
        [InlineData("IsTriggerPressedRight", 0.01f, 1f, false)]
        public void StickDirectionsPressPast05AndTriggersOnlyFromZero(string check, float last, float current, bool pressed)
        {
            GameHarness.Reset();
            InputManager input = InputManager.GetInstance();
            // The snapshots are set directly, bypassing the pad.
            input.LastState.padState = State(check, last);
            input.CurrentState.padState = State(check, current);
            bool result = (bool)typeof(InputManager).GetMethod(check).Invoke(input, null);
            // Back to the released pad's snapshots for the tests that follow.
            Poll(i => false);
            // Asserted after the reset so that a failing case still leaves released snapshots.
            Assert.Equal(pressed, result);
        }

        static GamePadState State(string check, float value)
        {
            bool trigger = check.StartsWith("IsTrigger");
            bool vertical = check.EndsWith("Up") || check.EndsWith("Down");
            // Up and down use the stick's Y, and left and right its X. Trigger cases leave the
            // stick centred.
            Vector2 stick = trigger ? Vector2.Zero : vertical ? new Vector2(0, value) : new Vector2(value, 0);
            return new GamePadState(stick, Vector2.Zero,
                trigger && check.EndsWith("Left") ? value : 0, trigger && check.EndsWith("Right") ? value : 0, new Buttons[0]);
        }

        [Theory]
        [InlineData(Buttons.DPadUp, Keys.Up, "MenuUp")]
        [InlineData(Buttons.LeftThumbstickUp, Keys.None, "MenuUp")]
        [InlineData(Buttons.DPadDown, Keys.Down, "MenuDown")]
        [InlineData(Buttons.LeftThumbstickDown, Keys.None, "MenuDown")]
        [InlineData(Buttons.A, Keys.Enter, "MenuSelect MenuSelectNoStart")]
        [InlineData(Buttons.None, Keys.Space, "MenuSelect MenuSelectNoStart")]
        [InlineData(Buttons.Start, Keys.None, "MenuSelect PauseGame")]
        [InlineData(Buttons.B, Keys.None, "MenuCancel")]
        [InlineData(Buttons.Back, Keys.Escape, "MenuCancel PauseGame")]
        public void MenuActionsFireOnThePressFromPadOrKeys(Buttons button, Keys key, string actions)
        {
            GameHarness game = GameHarness.Reset();
            InputManager.GetInstance().SetActiveGamePad(PlayerIndex.One);
            foreach (bool usePad in new[] { true, false })
            {
                // None marks a case with no pad button or no key, and that half is skipped.
                if (usePad ? button == Buttons.None : key == Keys.None)
                    continue;
                Action<bool> hold = down =>
                {
                    if (!usePad)
                        (down ? (Action<Keys>)game.KeyDown : game.KeyUp)(key);
                    else if (button == Buttons.LeftThumbstickUp || button == Buttons.LeftThumbstickDown)
                        SetLeftStickY(!down ? 0 : button == Buttons.LeftThumbstickUp ? 0.8f : -0.8f);
                    else
                        (down ? (Action<Buttons>)GamePadStandIn.Press : GamePadStandIn.Release)(button);
                };
                MenuInputState input = new MenuInputState();
                // The first Update records the released state.
                input.Update();
                hold(true);
                input.Update();
                // Actions fire only on the press frame, not while held or on release.
                Assert.Equal(actions, Fired(input));
                input.Update();
                Assert.Equal("", Fired(input));
                hold(false);
                input.Update();
                Assert.Equal("", Fired(input));
            }
        }

        static string Fired(MenuInputState input)
        {
            // Every public property must be bool. The expected strings assume the properties come
            // back in declaration order.
            return string.Join(" ", typeof(MenuInputState).GetProperties().Where(p => (bool)p.GetValue(input)).Select(p => p.Name));
        }
    }
}
