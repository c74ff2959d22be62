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
        }
    }
}
