using System;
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
    /// Flying, fighting, dying and the pickups, played through level 1 with the keys and the pad.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        static readonly Keys[] wasd = { Keys.D, Keys.A, Keys.W, Keys.S };

        /// <summary>
        /// Steers with W A S D, a frame at a time, to hover over the target until the condition
        /// holds.
        /// </summary>
        static void Fly(GameHarness game, Func<Vector3> target, Func<bool> until, double seconds)
        {
            Vector3 lastPosition = game.Manager.Player.Position, lastGoal = Vector3.Normalize(target()) * 700;
            game.RunUntil(() =>
            {
                foreach (Keys key in wasd)
                    game.KeyUp(key);
                if (until())
                    return true;
                Ship player = game.Manager.Player;
                Vector3 goal = Vector3.Normalize(target()) * 700, position = player.Position;
                Vector3 push = (goal - position) * 4 + (goal - lastGoal - position + lastPosition) * 60;
                lastPosition = position;
                lastGoal = goal;
                float x = Vector3.Dot(push, player.Right), y = Vector3.Dot(push, player.Up);
                if (Math.Abs(x) > 20)
                    game.KeyDown(x > 0 ? Keys.D : Keys.A);
                if (Math.Abs(y) > 20)
                    game.KeyDown(y > 0 ? Keys.W : Keys.S);
                return false;
            }, seconds);
        }

        [Fact]
        public void KeysFlyTheCraftOnItsSphereAndTheTriggersSpinItAndFireChargedBlasts()
        {
            GameHarness game = GameHarness.Reset();
            // After the practice quark, before PowerupSpawnTime; nothing spawns until 32.
            Ship player = game.StartLevel(21.1f);

            // Keys only: the stand-in pad has no left-stick setter.
            game.KeyDown(Keys.D);
            game.Run(0.5);
            game.KeyUp(Keys.D);
            game.KeyDown(Keys.W);
            game.Run(0.5);
            game.KeyUp(Keys.W);
            Assert.True(player.Position.X > 100 && player.Position.Y > 100, player.Position.ToString());
            Assert.Equal(700f, player.Position.Length(), 2);

            // A fresh pull fires at once; held, the trigger spins the craft and fires again once
            // the shot delay has run out. Shots are free before PowerupSpawnTime.
            GamePadStandIn.SetTriggers(0, 1);
            game.Step();
            Assert.Equal(1u, player.ShotsFired);
            game.Run(1.2);
            Assert.True(player.SpinVelocity > 10);
            Assert.Equal(2u, player.ShotsFired);
            Assert.Equal(1f, player.PositiveEnergy);

            GamePadStandIn.SetTriggers(0, 0);
            game.RunUntil(() => game.Manager.GameManagerTime > GameOptions.PowerupSpawnTime);
            GamePadStandIn.SetTriggers(1, 0);
            game.Step();
            Assert.Equal(3u, player.ShotsFired);
            Assert.Equal(1f - GameOptions.BlasterEnergy, player.NegativeEnergy, 4);
            game.Run(1);
            Assert.True(player.SpinVelocity < 0);
        }

        [Fact]
        public void TheTutorialQuarkSpawnsOnTimeAndABlastDestroysItForPointsAndItsDeathEvent()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(11f);
            game.RunUntil(() => game.Manager.GameManagerTime > 11.99f);
            Assert.Empty(game.Spawned());
            game.Step();
            EnemyShip quark = Assert.Single(game.Spawned());
            Assert.Equal(12f, quark.SpawnTime);
            // Its spawn event 10 stops the clock until it is destroyed.
            Assert.False(game.Manager.GameTimerIsRunning);

            // Hover where a full-charge blast, flying to the centre, will meet the moving quark.
            Func<Vector3> lead = () => quark.Position + quark.Velocity * (700 - quark.Position.Length()) / 1800f;
            Fly(game, lead, () => Vector3.Distance(Vector3.Normalize(lead()) * 700, player.Position) < 5, 5);
            Assert.True(quark.IsAlive);
            // Both triggers at once: both blasters fire, and their blasts reach it together.
            GamePadStandIn.SetTriggers(1, 1);
            Fly(game, lead, () => !quark.IsAlive, 1);
            Assert.Equal(2u, player.ShotsFired);
            Assert.Equal(GameOptions.QuarkPoints, player.Score);
            Assert.True(game.Manager.GameTimerIsRunning);
            // A hit on the wreck before it is removed scores nothing more.
            quark.AddEnergy(-1);
            Assert.Equal(GameOptions.QuarkPoints, player.Score);
            game.Step();
            Assert.Empty(game.Spawned());
        }

        [Theory]
        [InlineData(41.5f, typeof(Scout))]
        [InlineData(49.5f, typeof(Leaper))]
        [InlineData(59.5f, typeof(Tank))]
        public void EachEnemyKindStrikesACraftHoveringInItsLine(float restartTime, Type kind)
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(restartTime);
            game.RunUntil(() => game.Spawned().Count > 0);
            EnemyShip enemy = Assert.Single(game.Spawned());
            Assert.IsType(kind, enemy);
            Assert.Equal(kind.Name, enemy.GetEnemyType().ToString());

            // Hover where the enemy was 0.65 s ago: where the scout's shots, fired outward from
            // it, cross the craft's sphere. The leaper holds still; the tank homes in anyway.
            Queue<Vector3> trail = new Queue<Vector3>();
            Fly(game, () =>
            {
                trail.Enqueue(enemy.Position);
                return trail.Count > 39 ? trail.Dequeue() : trail.Peek();
            }, () => !player.IsAlive, 9);
            Assert.Equal(new[] { enemy }, game.Spawned());
            Assert.True(enemy.IsAlive);
        }

        [Fact]
        public void DeathRewindsTheClockToTheCheckpointAndReloadsTheLevelFromThere()
        {
            GameHarness game = GameHarness.Reset();
            game.StartLevel(44.5f);
            GameplayScreen level = (GameplayScreen)game.Top;
            game.RunUntil(() => game.Spawned().Count > 0, 6);
            // The checkpoint line (narrative 1000) at 45 saved the clock.
            float checkpoint = game.Manager.RestartTime;
            Assert.InRange(checkpoint, 45f, 45.1f);

            // Into the leaper's beam.
            EnemyShip leaper = game.Spawned()[0];
            Fly(game, () => leaper.Position, () => !game.Manager.Player.IsAlive, 6);
            Assert.Equal(checkpoint, game.Manager.GameManagerTime);
            Assert.True(level.resetting);

            game.Run(GameOptions.LevelSwitchDelay - 0.1);
            Assert.Same(level, game.Top);
            game.RunUntil(() => game.Top is GameplayScreen && game.Top != level && game.Top.IsActive, 2);
            Assert.InRange(game.Manager.GameManagerTime, checkpoint, checkpoint + 0.05f);
            Assert.Empty(game.Spawned());
            EnemyManager enemies = game.Manager.enemyManager;
            Assert.Equal(new[] { 50f, 60f }, new[] { Field<EnemyShip>(enemies, "NextSpawn") }
                .Concat(Field<Queue<EnemyShip>>(enemies, "EnemyQueue")).Select(e => e.SpawnTime));
        }

        [Fact]
        public void QuarksUnsettleTheAtomTheNeutralizerClearsThemAndACollapseKillsAll()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(31.5f);
            game.RunUntil(() => game.Spawned().Count == 1);
            Assert.Equal(1 - GameOptions.QuarkInstability, player.StableSetPoint, 4);

            EnemyShip quark = game.Spawned()[0];
            Cue[] playing = game.Cues().ToArray();
            GamePadStandIn.Press(Buttons.LeftShoulder | Buttons.RightShoulder);
            game.Step();
            GamePadStandIn.Release(Buttons.LeftShoulder | Buttons.RightShoulder);
            Assert.False(quark.IsAlive);
            Assert.Contains("neutralizer", game.Cues().Except(playing).Select(c => c.Name));
            Assert.Equal(1 - GameOptions.NeutralizerEnergy, player.PositiveEnergy, 4);
            Assert.Equal(1 - GameOptions.NeutralizerEnergy, player.NegativeEnergy, 4);
            game.Step();
            Assert.Empty(game.Spawned());
            Assert.Equal(1f, player.StableSetPoint, 4);

            game.RunUntil(() => game.Spawned().Count == 1);
            quark = game.Spawned()[0];
            // Four more quarks' worth of instability, and the stability drifted nearly down to it.
            player.StableSetPoint -= 4 * GameOptions.QuarkInstability;
            player.Stabilization = 0.01f;
            game.Run(0.2);
            Assert.False(player.IsAlive);
            Assert.False(quark.IsAlive);
            Assert.True(((GameplayScreen)game.Top).resetting);
        }

        [Fact]
        public void AfterPowerupSpawnTimeTwoPowerupsOrbitAndTouchingOneRefillsItsPool()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(23f);
            LinkedList<Powerup> powerups = Field<LinkedList<Powerup>>(Field<PowerupManager>(game.Manager, "powerupManager"), "Powerups");
            game.RunUntil(() => game.Manager.GameManagerTime > 23.99f);
            Assert.Empty(powerups);
            game.Run(0.1);
            Assert.Equal(2, powerups.Count);
            Powerup negative = powerups.First.Value, positive = powerups.Last.Value;
            Vector3 start = positive.Position;

            // A blast from each pool, which costs energy now.
            GamePadStandIn.SetTriggers(1, 1);
            game.Step();
            GamePadStandIn.SetTriggers(0, 0);
            float energy = player.PositiveEnergy;
            Assert.True(player.NegativeEnergy < 1 && energy < 1);

            Fly(game, () => negative.Position, () => player.NegativeEnergy == 1, 5);
            Assert.Equal(energy, player.PositiveEnergy);
            // The touched one reappears on the far side; the other orbits on, just above the craft.
            Assert.True(Vector3.Dot(negative.Position, player.Position) < 0);
            game.Run(1);
            Assert.True(Vector3.Distance(start, positive.Position) > 10);
            Assert.Equal(715f, positive.Position.Length(), 1);
        }
    }
}
