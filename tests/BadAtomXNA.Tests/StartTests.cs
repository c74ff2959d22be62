/*
 * Checks the start-up screen stack and the gamepad activation prompt. The prompt appears for an
 * inactive pad, and Y dismisses it and makes pad one the current player. Removing the pad from
 * GamePad's internal table simulates a disconnect, which must raise exactly one prompt.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BadAtomXNA.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TitleMenuAndPadPromptComeUpAndYActivatesThePad()
        {
            GameHarness game = GameHarness.Instance;
            // Uses the harness as it was first started, before any Reset, so the check sees the
            // stack the game launched with.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen), typeof(GamePadActivationScreen) }, game.StartScreens);

            game = GameHarness.Reset();
            // The prompt the screen manager pushes for a pad that is not active.
            game.Screens.AddScreen(new GamePadActivationScreen(game.Manager));
            game.Run(1);
            Assert.IsType<GamePadActivationScreen>(game.Top);

            game.Tap(Buttons.Y);
            game.Run(1);
            Assert.False(game.Has<GamePadActivationScreen>());
            Assert.IsType<MainMenuScreen>(game.Top);
            Assert.Equal(PlayerIndex.One, InputManager.GetInstance().CurrentPlayerIndex);

            // A pad gone for several frames gets one prompt, which Y answers once it is back.
            IDictionary pads = (IDictionary)typeof(GamePad).GetField("Gamepads", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            object pad = pads[0];
            pads.Remove(0);
            game.Run(0.5);
            // Half a second spans many frames, yet only one prompt is pushed for the missing pad.
            Assert.Single(game.Screens.GetScreens().OfType<GamePadActivationScreen>());
            pads[0] = pad;
            game.Tap(Buttons.Y);
            game.Run(1);
            Assert.False(game.Has<GamePadActivationScreen>());
        }
    }
}
