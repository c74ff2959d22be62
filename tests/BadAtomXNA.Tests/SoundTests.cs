/*
 * Exercises the audio manager inside a running game harness, reading its private cue bookkeeping
 * through the harness's Field helper. The first test plays a 3D cue against a moving emitter. It
 * then waits in real time for the cue to finish, so that Update can recycle the cue's holder into
 * the pool, and finally loads level 1 and checks its music. The second test checks that music
 * starts only when none is playing and that a fresh manager accepts every control call before
 * anything has played.
 */
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;
using static BadAtomXNA.Tests.GameHarness;

namespace BadAtomXNA.Tests
{
    [Collection("Game")]
    public class SoundTests
    {
        /// <summary>
        /// Only Position can change, because orientation and velocity are fixed, so moving the
        /// emitter alters nothing but the distance the cue tracks.
        /// </summary>
        class Emitter : IAudioEmitter
        {
            public Vector3 Position { get; set; }
            public Vector3 Forward { get { return Vector3.Forward; } }
            public Vector3 Up { get { return Vector3.Up; } }
            public Vector3 Velocity { get { return Vector3.Zero; } }
        }

         [Fact]
        public void LevelMusicPlaysAndA3DCueFollowsItsEmitterThenGoesBackToThePool()
        {
            GameHarness game = GameHarness.Reset();
            AudioManager audio = game.Manager.audioManager;

            // The cue's Distance variable is what Apply3D sets from the emitter each frame.
            Emitter emitter = new Emitter { Position = new Vector3(0, 0, 100) };
            Cue cue = audio.Play3DCue("tut_welcome", emitter);
            Assert.True(cue.IsPlaying);
            // Finds the single active holder that wraps this cue, so the test can later follow
            // that same object into the pool.
            object holder = Field<IEnumerable>(audio, "activeCues").Cast<object>().Single(h => Field<Cue>(h, "Cue") == cue);
            for (int i = 1; i <= 3; i++)
            {
                emitter.Position += new Vector3(0, 0, 50);
                game.Step();
                // The check runs after each Step, which shows the distance is refreshed every
                // frame and not only when the cue starts; precision 3 compares to three decimal
                // places.
                Assert.Equal(Vector3.Distance(audio.Listener.Position, emitter.Position), cue.GetVariable("Distance"), 3);
            }

            // The cue plays out in real time (1 s); once it has stopped, Update disposes it and
            // pools its holder, which the next 3D cue takes.
            Stopwatch clock = Stopwatch.StartNew();
            while (!cue.IsDisposed && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(5);
                game.Step();
            }
            Assert.True(cue.IsStopped);
            // The lower bound shows the cue ran in real time and was not disposed at once; the
            // upper bound is the loop's timeout.
            Assert.InRange(clock.ElapsedMilliseconds, 500, 5000);
            Assert.DoesNotContain(holder, Field<IEnumerable>(audio, "activeCues").Cast<object>());
            Assert.Contains(holder, Field<IEnumerable>(audio, "cuePool").Cast<object>());
            // The pooled holder is reused: the cue it now wraps is the one the next Play3DCue
            // returns.
            Assert.Same(audio.Play3DCue("menu_change", emitter), Field<Cue>(holder, "Cue"));

            // A level starts music_lvl1 when it loads.
            OptionsMenuScreen.musicOn = true;
            game.Manager.RestartTime = GameOptions.NoTutorialStartTime;
            game.Screens.AddScreen(new GameplayScreen(GameMode.SinglePlayer, 1));
            game.RunUntil(() => game.Top is GameplayScreen && game.Top.ScreenState == ScreenState.Active);
            Cue music = Field<Cue>(audio, "musicCue");
            Assert.Equal("music_lvl1", music.Name);
            Assert.True(music.IsPlaying);
            Assert.False(music.IsPaused);
        }

        [Fact]
        public void MusicStartsOnlyWhenNoneIsPlayingAndStopPauseResumeAreGuarded()
        {
            GameHarness game = GameHarness.Reset();
            AudioManager audio = game.Manager.audioManager;
            audio.PlayMusic("music_lvl1");
            Cue music = Field<Cue>(audio, "musicCue");
            audio.PlayMusic("tut_welcome");
            // A second PlayMusic while music plays is ignored, even for a different cue name, so
            // musicCue still holds the first object.
            Assert.Same(music, Field<Cue>(audio, "musicCue"));
            audio.PauseMusic();
            Assert.True(music.IsPaused);
            audio.ResumeMusic();
            Assert.False(music.IsPaused);
            Assert.True(music.IsPlaying);
            audio.StopMusic();
            Assert.True(music.IsStopped);
            audio.PlayMusic("music_lvl1");
            Cue next = Field<Cue>(audio, "musicCue");
            // Once the music is stopped, PlayMusic builds a new cue instead of restarting the old
            // one.
            Assert.NotSame(music, next);
            Assert.True(next.IsPlaying);
            audio.StopMusic();

            // Before any music or line has played, the controls do nothing.
            AudioManager fresh = new AudioManager(game.Game);
            fresh.Initialize();
            fresh.StopMusic();
            fresh.PauseMusic();
            fresh.ResumeMusic();
            fresh.StopNarrative();
            fresh.PauseNarrative();
            fresh.ResumeNarrative();
            fresh.PlayNarrative("");
            fresh.PlayCue(null);
            fresh.StopSounds();
            // The test fails if any of these calls throws, and an empty narrative name leaves
            // narrativeCue null.
            Assert.Null(Field<Cue>(fresh, "narrativeCue"));
            fresh.Dispose();
        }
    }
}
