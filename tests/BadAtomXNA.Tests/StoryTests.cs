/*
 * Drives the narrative and storyboard with button taps and direct jumps of GameManagerTime,
 * reading the subtitle, message and narration cue from private fields. One test plays the tutorial
 * level from the menu through timed lines, an event that holds the clock, a checkpoint and the
 * ending. Another builds a narrative file by hand to test time ordering, reloading and lookup by
 * ID. The last times the storyboard slides and the skip box, and covers a level with no
 * storyboard.
 */
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static BadAtomXNA.Tests.GameHarness;

namespace BadAtomXNA.Tests
{
    [Collection("Game")]
    public class StoryTests
    {
         static string Subtitle(GameManager manager) { return Field<string>(manager.narrativeManager, "Subtitle"); }
        static string Message(GameManager manager) { return Field<string>(manager.narrativeManager, "Message"); }
        static Cue Narration(GameManager manager) { return Field<Cue>(manager.audioManager, "narrativeCue"); }

        /// <summary>
        /// Waiting for Active rather than for the type alone skips the transition frames, so input
        /// and timing checks start on a settled screen.
        /// </summary>
        static void RunUntilActive<T>(GameHarness game, double seconds = 10) where T : GameScreen
        {
            game.RunUntil(() => game.Top is T && game.Top.ScreenState == ScreenState.Active, seconds);
        }

        [Fact]
        public void TimedLinesEventLinesCheckpointAndEndingPlayOut()
        {
            GameHarness game = GameHarness.Reset();
            GameManager manager = game.Manager;
            game.Tap(Buttons.A);                        // "Tutorial + Episode 1"
            RunUntilActive<StoryboardScreen>(game);
            game.Tap(Buttons.Start);
            game.Tap(Buttons.A);                        // skip the storyboard
            RunUntilActive<GameplayScreen>(game);
            Assert.Equal(GameOptions.InitRestartTime, manager.RestartTime);

            // Line 1 at 2 s: its subtitle shows and its cue plays.
            game.RunUntil(() => Subtitle(manager) != "", 2);
            // The clock reads between 2 and 2.1 s, so the line fired when the clock reached 2 s
            // and not when the level loaded.
            Assert.InRange(manager.GameManagerTime, 2f, 2.1f);
            Assert.Equal("Welcome to the atom, pilot.", Subtitle(manager));
            Assert.Equal("tut_welcome", Narration(manager).Name);
            Assert.True(Narration(manager).IsPlaying);

            // The tutorial quark (12 s) raises event 10, which stops the clock until its death
            // raises event 11.
            manager.GameManagerTime = 11.9f;
            // Jumping to 11.9 puts the clock just short of the quark at 12 s, so the event fires
            // within the one-second wait.
            game.RunUntil(() => !manager.GameTimerIsRunning, 1);
            Assert.Equal("Destroy the quark to go on.", Subtitle(manager));
            float held = manager.GameManagerTime;
            game.Run(0.5);
            // The clock is unchanged after 0.5 s of frames, which shows it is held and not merely
            // slowed.
            Assert.Equal(held, manager.GameManagerTime);
            manager.KillQuarks();
            // One step is enough for the quark's death to raise event 11 and restart the clock.
            game.Step();
            Assert.True(manager.GameTimerIsRunning);
            Assert.Equal("Well done.", Subtitle(manager));

            // Line 1000 at 45 s saves a checkpoint.
            manager.GameManagerTime = 44.9f;
            game.RunUntil(() => Message(manager) == "Checkpoint Reached!", 1);
            // The checkpoint saves the clock as it stands when the line fires, so RestartTime
            // equals GameManagerTime.
            Assert.Equal(manager.GameManagerTime, manager.RestartTime);
            Assert.InRange(manager.RestartTime, 45f, 45.2f);

            // Line 666 at 80 s ends the level: the closing storyboard, then the main menu.
            manager.GameManagerTime = 79.9f;
            RunUntilActive<StoryboardScreen>(game, 5);
            Assert.Equal(100, manager.LevelNumber);
            Assert.True(Field<bool>(game.Top, "endGame"));
            RunUntilActive<MainMenuScreen>(game, 10);
            Assert.False(game.Has<GameplayScreen>());
        }

        [Fact]
        public void LinesQueueInTimeOrderFromTheCurrentTimeAndEventsAreLookedUpById()
        {
            GameHarness game = GameHarness.Reset();
            GameManager manager = game.Manager;
            string file = Path.Combine(Path.GetTempPath(), "narrative-" + System.Guid.NewGuid().ToString("N") + ".xml");
            NarrativeList list = new NarrativeList();
            list.narratives.Add(new Narrative(1, 3f, "", "third", "", "", 100, 0, 0));
            list.narratives.Add(new Narrative(2, 1f, "", "first", "", "", 100, 0, 0));
            list.narratives.Add(new Narrative(3, 0f, "", "by ID", "", "", 100, 0, 1));
            list.narratives.Add(new Narrative(4, 2f, "", "second", "", "", 100, 0, 0));
            list.narratives.Add(new Narrative(5, 0.5f, "", "passed", "", "", 100, 0, 0));
            list.Save(file);
            NarrativeManager narrative = new NarrativeManager(manager);
            manager.GameManagerTime = 0.8f;
            // Loading at 0.8 s sorts the queue as passed (0.5), first (1), second (2), third (3);
            // "by ID" at time 0 is left out.
            narrative.LoadNarrative(file);
            File.Delete(file);

            // Sorted by time, lines at time 0 not queued; the first load queues lines already due.
            string[] expected = { "passed", "first", "first", "second", "second", "third" };
            for (int i = 0; i < expected.Length; i++)
            {
                // The checks run at 0.9, 1.4, 1.9, 2.4, 2.9 and 3.4 s. At 0.9 "passed" is due, at
                // 1.4 "first" shows, and at 1.9 nothing new is due so "first" stays. At 2.4
                // "second" shows, at 2.9 it stays, and at 3.4 "third" shows.
                manager.GameManagerTime = 0.9f + i * 0.5f;
                narrative.Update(0);
                Assert.Equal(expected[i], Field<string>(narrative, "Subtitle"));
            }

            // A reload (after a checkpoint) queues again only what comes at or after the time.
            manager.GameManagerTime = 2.5f;
            narrative.LoadNarrative(file);
            // Clears the subtitle left from the first pass, so the checks below see only what the
            // reload queued. At 2.5 s only "third" (3 s) remains, so nothing shows until 3.1.
            narrative.SetSubtitle(100, "", "", "");
            narrative.Update(0);
            Assert.Equal("", Field<string>(narrative, "Subtitle"));
            manager.GameManagerTime = 3.1f;
            narrative.Update(0);
            Assert.Equal("third", Field<string>(narrative, "Subtitle"));

            // Lookup by ID: an unknown ID (enemies without events raise 0) does nothing.
            manager.GameTimerIsRunning = true;
            narrative.NarrativeEvent(0);
            Assert.Equal("third", Field<string>(narrative, "Subtitle"));
            narrative.NarrativeEvent(3);
            Assert.Equal("by ID", Field<string>(narrative, "Subtitle"));
            // Event 3 is found by ID despite its time of 0; it shows its subtitle and stops the
            // clock.
            Assert.False(manager.GameTimerIsRunning);
            manager.GameTimerIsRunning = true;
            narrative.NarrativeEvent(1000);
            // Event 1000 saves a checkpoint at the current clock, which is 3.1 from the last
            // Update.
            Assert.Equal(3.1f, manager.RestartTime);
        }

        [Fact]
        public void StoryboardTimesItsSlidesPausesForTheSkipBoxAndEnds()
        {
            GameHarness game = GameHarness.Reset();
            GameManager manager = game.Manager;
            game.Tap(Buttons.A);
            RunUntilActive<StoryboardScreen>(game);
            Assert.Equal("sb1_intro", Narration(manager).Name);

            // Slides last 4, 4 and 3 s of running time; the skip box holds the clock and pauses
            // the line, and cancelling it resumes both.
            int frames = 2;
            game.Step();
            game.Tap(Buttons.Start);
            Assert.True(Narration(manager).IsPaused);
            game.Run(1);
            game.Tap(Buttons.B);
            Assert.False(Narration(manager).IsPaused);
            Assert.True(Narration(manager).IsPlaying);
            // The second spent with the skip box open is not counted. If the box did not hold the
            // clock, the intro would end early and the count would fall below the range.
            for (; Narration(manager).Name == "sb1_intro"; frames++)
                game.Step();
            Assert.InRange(frames, 238, 242);
            Assert.Equal("sb1_threat", Narration(manager).Name);
            // Running 3.9 s and then 0.2 s brackets the 4 s end of the second slide. Likewise 2.9
            // s and then 0.2 s bracket the 3 s third slide, after which the loading screen
            // appears.
            game.Run(3.9);
            Assert.Equal("sb1_threat", Narration(manager).Name);
            game.Run(0.2);
            Assert.Equal("sb1_launch", Narration(manager).Name);
            game.Run(2.9);
            Assert.False(game.Has<LoadingScreen>());
            game.Run(0.2);
            Assert.True(game.Has<LoadingScreen>());
            RunUntilActive<GameplayScreen>(game);
            Assert.Equal(1, manager.LevelNumber);

            // A level folder without a storyboard file has no slides and goes straight on.
            Directory.CreateDirectory("Content/levels/level99");
            // The folder exists only while the screen is being constructed; with no storyboard
            // file the screen has nothing to show, and the main menu comes back.
            game.Screens.AddScreen(new StoryboardScreen(99, true));
            Directory.Delete("Content/levels/level99");
            RunUntilActive<MainMenuScreen>(game);
        }
    }
}
