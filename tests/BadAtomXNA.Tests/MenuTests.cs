/*
 * Drives the screen stack through the pad to check the menus: moving and wrapping the main menu's
 * selection, the confirm boxes for quitting and skipping, the gamma and music settings, the
 * storyboard's slide timing, and the pause menu inside a level. Each test starts from
 * GameHarness.Reset, taps one button at a time and reads fields by name through Field, so renaming
 * a field such as selectedEntry or musicCue breaks these tests without a compile error. Screens
 * fade in and out, so most waits go through RunUntil or RunUntilActive rather than a fixed number
 * of steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static BadAtomXNA.Tests.GameHarness;

namespace BadAtomXNA.Tests
{
    /// <summary>
    /// Every test calls GameHarness.Reset and drives the game it returns, so sharing this
    /// collection keeps xUnit from running these tests alongside the other game tests.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// A new screen is on top before its transition in ends, so waiting for Active as well as
        /// the type keeps later taps and asserts from running while it is still transitioning on.
        /// </summary>
        static void RunUntilActive<T>(GameHarness game) where T : GameScreen
        {
            game.RunUntil(() => game.Top is T && game.Top.ScreenState == ScreenState.Active);
        }

        /// <summary>
        /// The menu's selectedEntry counts from 0 for the first entry, which is where the main menu
        /// starts.
        /// </summary>
        static int Selected(GameScreen menu)
        {
            return Field<int>(menu, "selectedEntry");
        }

        static string Message(GameScreen top)
        {
            // The type is checked first, so a missing box fails here with the type that was on top
            // instead.
            return Field<string>(Assert.IsType<MessageBoxScreen>(top), "message");
        }

        static Cue Cue(GameHarness game, string name)
        {
            // The field is read at call time, so two calls around a new sound can return different
            // Cue objects; the tests compare them by reference.
            return Field<Cue>(game.Manager.audioManager, name);
        }

        [Fact]
        public void MainMenuMovesWrapsAndQuitAsksToExitWhereCancelKeepsTheMenu()
        {
            GameHarness game = GameHarness.Reset();
            GameScreen menu = game.Top;

            game.Tap(Buttons.DPadDown);
            Assert.Equal(1, Selected(menu));
            game.Tap(Buttons.DPadUp);
            game.Tap(Buttons.DPadUp);
            // The second Up from 0 wraps round to the last entry, 4.
            Assert.Equal(4, Selected(menu));
            game.Tap(Buttons.DPadUp);
            // One more Up gives entry 3, the quit entry, and A picks it.
            game.Tap(Buttons.A);

            // Quit asks first; accepting would exit the shared game, so only its wiring is read.
            Assert.StartsWith("Exit Bad Atom?", Message(game.Top));
            // Exactly one handler, ExitMessageBoxAccepted, must be attached to the box's Accepted
            // delegate; it is never invoked.
            Delegate accepted = Field<Delegate>(game.Top, "Accepted");
            Assert.Equal("ExitMessageBoxAccepted", Assert.Single(accepted.GetInvocationList()).Method.Name);

            game.Tap(Buttons.B);
            // The cancelled box stays in the stack while it fades, so the test waits until it is
            // removed.
            game.RunUntil(() => !game.Has<MessageBoxScreen>());
            Assert.Same(menu, game.Top);
            Assert.Equal(ScreenState.Active, menu.ScreenState);
            // Cancelling leaves the selection on the quit entry.
            Assert.Equal(3, Selected(menu));
        }

        [Fact]
        public void SettingsCycleGammaGreysAndMusicOffPausesAndOnResumes()
        {
            GameHarness game = GameHarness.Reset();
            // currentGamma is a static field, set through reflection so the cycle below always
            // starts from 0 whatever earlier tests left there.
            typeof(OptionsMenuScreen).GetField("currentGamma", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            OptionsMenuScreen.musicOn = true;
            // The music the game starts at the menus (Reset stopped it).
            game.Manager.PlayMusic("music_lvl1");

            game.Tap(Buttons.DPadDown);
            game.Tap(Buttons.DPadDown);
            // Two Downs reach entry 2, which opens the options screen.
            game.Tap(Buttons.A);
            RunUntilActive<OptionsMenuScreen>(game);
            // The list is fetched once and read after each tap, so the asserts rely on the options
            // screen rewriting these entries in place.
            IList<string> entries = Field<IList<string>>(game.Top, "menuEntries");

            // From 0 the gamma steps Medium, High, Low; each step sets BackBufferControl to the
            // listed grey and the back buffer colour to that grey in all three channels.
            foreach ((string gamma, byte grey) in new[] { ("Medium", (byte)18), ("High", (byte)33), ("Low", (byte)3) })
            {
                game.Tap(Buttons.A);
                Assert.Equal("Gamma: " + gamma, entries[0]);
                Assert.Equal(grey, game.Manager.BackBufferControl);
                Assert.Equal(new Color(grey, grey, grey), game.Manager.BackBufferColor);
            }

            // Toggling must pause and resume this same cue object, not start a new one.
            Cue music = Cue(game, "musicCue");
            Assert.True(music.IsPlaying && !music.IsPaused);
            game.Tap(Buttons.DPadDown);
            // Down reaches entry 1, Music; A turns it off, which pauses the cue rather than
            // stopping it.
            game.Tap(Buttons.A);
            Assert.Equal("Music: Off", entries[1]);
            Assert.True(music.IsPaused);
            // A second A resumes the paused cue.
            game.Tap(Buttons.A);
            Assert.Equal("Music: On", entries[1]);
            Assert.True(music.IsPlaying && !music.IsPaused);
        }

        [Fact]
        public void StoryboardAdvancesSlidesByTheirTimesAndSkippingAsksFirst()
        {
            GameHarness game = GameHarness.Reset();
            game.Tap(Buttons.DPadDown);
            // Entry 1 of the main menu starts the storyboard.
            game.Tap(Buttons.A);
            RunUntilActive<StoryboardScreen>(game);
            // Only fields of the storyboard manager are read, so its type is left as object.
            object slides = Field<object>(game.Top, "storyboardManager");
            Assert.Equal("sb1_intro", Cue(game, "narrativeCue").Name);

            // The first slide shows for its 4 seconds, then the second one plays its line.
            int frames = 0;
            // Counts single steps until the slide index leaves 0; 240 steps make 4 seconds at 60 a
            // second, and the range allows a few frames early and one late.
            for (; Field<int>(slides, "slideIndex") == 0; frames++)
                game.Step();
            Assert.InRange(frames, 237, 241);
            // The second slide brings a new Cue object, so it is read again.
            Cue line = Cue(game, "narrativeCue");
            Assert.Equal("sb1_threat", line.Name);

            // Start asks; while asking, the slide time and the line wait; cancelling resumes both.
            game.Tap(Buttons.Start);
            Assert.StartsWith("Skip Storyboard?", Message(game.Top));
            // messageTime is what is left of the slide's time; exact equality after half a second
            // shows it is not counted down at all while the box is up.
            float left = Field<float>(slides, "messageTime");
            game.Run(0.5);
            Assert.Equal(left, Field<float>(slides, "messageTime"));
            Assert.True(line.IsPaused);
            game.Tap(Buttons.B);
            // Cancelling with B resumes the same line within the tap.
            Assert.True(line.IsPlaying && !line.IsPaused);
            game.Step();
            // One step later the slide's time is counting down again.
            Assert.True(Field<float>(slides, "messageTime") < left);

            // Back asks too, and accepting goes on to the level from the menu's start time.
            game.Tap(Buttons.Back);
            Assert.StartsWith("Skip Storyboard?", Message(game.Top));
            game.Tap(Buttons.A);
            RunUntilActive<GameplayScreen>(game);
            // Compared after rounding to one decimal place, so the clock may have moved a little
            // past the start time by the time the level is active.
            Assert.Equal(GameOptions.NoTutorialStartTime, game.Manager.GameManagerTime, 1);
        }

        [Fact]
        public void PauseMenuResumesOpensSettingsAndQuitsToTheMainMenu()
        {
            GameHarness game = GameHarness.Reset();
            OptionsMenuScreen.musicOn = true;
            // Setting RestartTime before loading makes the level start at the no-tutorial start
            // time.
            game.Manager.RestartTime = GameOptions.NoTutorialStartTime;
            // LoadingScreen.Load adds a single-player level 1 through the callback.
            LoadingScreen.Load(game.Screens, (s, e) => game.Screens.AddScreen(new GameplayScreen(GameMode.SinglePlayer, 1)), true);
            RunUntilActive<GameplayScreen>(game);
            GameScreen level = game.Top;
            // The stand-in sounds are short and play in real time, so each pause comes on the
            // frame after its sound starts: the line at 31, then the quark's spawn sound at 32.
            Cue line = Cue(game, "narrativeCue");
            // Comparing with the earlier reference skips the cue already in the field; only a new
            // cue named ep1_start ends the wait.
            game.RunUntil(() => Cue(game, "narrativeCue") != line && Cue(game, "narrativeCue").Name == "ep1_start");
            line = Cue(game, "narrativeCue");
            game.Tap(Buttons.Start);
            // The pause menu is on top within the same tap, before any further step.
            Assert.IsType<PauseMenuScreen>(game.Top);
            Assert.True(line.IsPaused);
            float time = game.Manager.GameManagerTime;
            game.Run(0.5);
            // Exact equality shows the game clock does not advance at all while paused.
            Assert.Equal(time, game.Manager.GameManagerTime);
            // The pause menu is a popup, so the level underneath stays Active instead of fading
            // off.
            Assert.Equal(ScreenState.Active, level.ScreenState);

            game.Tap(Buttons.A);
            Assert.True(line.IsPlaying && !line.IsPaused);
            game.Run(0.1);
            Assert.True(game.Manager.GameManagerTime > time);

            // Looks through the audio manager's activeCues entries for a ship_spawn cue;
            // SingleOrDefault gives null while none plays and throws if two play at once.
            Func<Cue> spawning = () => (Field<IEnumerable>(game.Manager.audioManager, "activeCues")).Cast<object>()
                .Select(c => Field<Cue>(c, "Cue")).SingleOrDefault(c => c.Name == "ship_spawn");
            game.RunUntil(() => spawning() != null);
            Cue spawn = spawning();
            game.Tap(Buttons.Start);
            // Kept to check that leaving Settings brings back this same pause menu, not a new one.
            GameScreen pause = game.Top;
            game.Tap(Buttons.DPadDown);
            // Entry 1 of the pause menu opens Settings.
            game.Tap(Buttons.A);
            RunUntilActive<OptionsMenuScreen>(game);
            // The full-screen options screen covers the level, which goes Hidden, unlike under the
            // pause popup.
            Assert.Equal(ScreenState.Hidden, level.ScreenState);
            game.Tap(Buttons.B);
            RunUntilActive<PauseMenuScreen>(game);
            Assert.Same(pause, game.Top);

            // The pause menu kept its selection on Settings, so one Down reaches the quit entry
            // after it.
            game.Tap(Buttons.DPadDown);
            game.Tap(Buttons.A);
            Assert.StartsWith("Are you sure you want to quit this game?", Message(game.Top));
            // While the quit box asks, the spawn sound is paused but the music keeps playing.
            Assert.True(spawn.IsPaused);
            Cue music = Cue(game, "musicCue");
            Assert.True(music.IsPlaying);
            game.Tap(Buttons.A);
            RunUntilActive<MainMenuScreen>(game);
            // Quitting clears the level and the pause menu, leaving only the background and a main
            // menu.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, game.Screens.GetScreens().Select(s => s.GetType()));
            // The paused spawn sound ends stopped, and the music no longer plays after the quit.
            Assert.True(spawn.IsStopped);
            Assert.False(music.IsPlaying);
        }

        [Fact]
        public void OnlyTheTopScreenTakesInputPopupsDoNotCoverAndScreensLeaveAfterTheirTransition()
        {
            GameHarness game = GameHarness.Reset();
            GameScreen menu = game.Top;
            // B on the main menu opens a message box on top of it.
            game.Tap(Buttons.B);
            GameScreen box = Assert.IsType<MessageBoxScreen>(game.Top);

            game.Tap(Buttons.DPadDown);
            game.Run(0.5);
            // Down while the box is on top does not reach the menu: its selection stays 0 even
            // after half a second.
            Assert.Equal(0, Selected(menu));
            // The box is a popup, so the menu under it stays Active.
            Assert.Equal(ScreenState.Active, menu.ScreenState);

            // The cancelled box fades for 0.2 s before it is removed; fading, it gives up the input.
            game.Tap(Buttons.B);
            // TransitionOff begins within the same tap, so the next tap already goes to the menu.
            Assert.Equal(ScreenState.TransitionOff, box.ScreenState);
            game.Tap(Buttons.DPadDown);
            Assert.Equal(1, Selected(menu));
            Assert.Contains(box, game.Screens.GetScreens());
            game.Run(0.2);
            Assert.DoesNotContain(box, game.Screens.GetScreens());

            // A full screen on top covers the menu: it fades off and hides, but stays, and comes
            // back when the top one leaves.
            game.Tap(Buttons.DPadDown);
            // From entry 1, one more Down reaches entry 2, and A opens the options screen.
            game.Tap(Buttons.A);
            GameScreen options = game.Top;
            game.Run(0.3);
            // The menu's fade-off is still going after 0.3 s and done by 0.6 s, when it is Hidden.
            Assert.Equal(ScreenState.TransitionOff, menu.ScreenState);
            game.Run(0.3);
            Assert.Equal(ScreenState.Hidden, menu.ScreenState);
            game.Tap(Buttons.B);
            RunUntilActive<MainMenuScreen>(game);
            Assert.Same(menu, game.Top);
            // Backing out removes the options screen once its own fade ends and brings back the
            // same menu instance.
            Assert.DoesNotContain(options, game.Screens.GetScreens());
        }
    }
}
