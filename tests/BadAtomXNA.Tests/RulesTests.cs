/*
 * Checks the game's rules one at a time, each test from a level started at a chosen clock time:
 * the enemy queue and spawning, splash damage, blaster charge and shot delay, the stability drift,
 * the neutralizer's conditions, enemy movement and weapons, and where projectiles end. Tests set
 * fields such as energies, the set point or the clock directly, step the harness a frame or some
 * seconds at a time, and compare against numbers worked out from the rates. Enemy controls and
 * weapons are also built on their own and updated by hand with the frame constant, outside the
 * game loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// The rules the fighting rests on: the spawn queue, splash damage, the blasters' charge and
    /// shot delay, stability, the neutralizer's gate, the enemies' controls and guns, and shots.
    /// </summary>
    [Collection("Game")]
    public class RulesTests
    {
        /// <summary>
        /// Matches one harness step at 60 a second; the asserts use it where a value has already
        /// run down for the step it was set in.
        /// </summary>
        const float frame = 1 / 60f;

        [Fact]
        public void EnemiesQueueBySpawnTimeFromTheLoadTimeAndSpawnOneAFrame()
        {
            GameHarness game = GameHarness.Reset();
            // Started at 33, so the reload below keeps only enemies due after that clock.
            game.StartLevel(33f);
            // The level's enemies in reverse order, written with the game's own list format.
            EnemyList list = EnemyList.Load("Content/levels/level1/EnemySettings.xml");
            // Reversing the list before saving means the ascending order below can only come from
            // the loading itself.
            list.enemies.Reverse();
            string file = Path.Combine(Path.GetTempPath(), "BadAtomReversedEnemies.xml");
            // Save reports success as true; the file is read straight back after the level's own
            // enemies are unloaded.
            Assert.True(list.Save(file));
            EnemyManager enemies = game.Manager.enemyManager;
            enemies.UnloadEnemies();
            enemies.LoadEnemies(file);
            // Loaded from the reversed file, the times still come out ascending, and those before
            // 33 are left out.
            Assert.Equal(new[] { 34f, 38f, 42f, 50f, 60f }, new[] { Field<EnemyShip>(enemies, "NextSpawn") }
                .Concat(Field<Queue<EnemyShip>>(enemies, "EnemyQueue")).Select(e => e.SpawnTime));

            // Moving the clock to 44 makes 34, 38 and 42 all due at once.
            game.Manager.GameManagerTime = 44;
            // One due enemy spawns per step, in queue order; the fourth step adds none because 50
            // is not yet due.
            foreach (float[] due in new[] { new[] { 34f }, new[] { 34f, 38f }, new[] { 34f, 38f, 42f }, new[] { 34f, 38f, 42f } })
            {
                game.Step();
                Assert.Equal(due, game.Spawned().Select(e => e.SpawnTime));
            }
        }

        [Theory]
        [InlineData(0f, 0.1f)]
        [InlineData(50f, 0.2f)]
        [InlineData(90f, 0.424f)]
        [InlineData(150f, 0.5f)]
        public void SplashDamageFallsOffQuadraticallyInsideItsRadiusOnly(float distance, float energyLeft)
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(2f);
            // AddEnergy(0.5) leaves the craft at 0.5, which the case outside the radius keeps
            // unchanged.
            player.AddEnergy(0.5f);
            // Damage 0.4 at the centre, radius 100; the cases fit 0.4 × (1 − (d/100)²): at 50 that
            // is 0.3, leaving 0.2, and at 90 it is 0.4 × 0.19 = 0.076, leaving 0.424; at 150
            // nothing is taken.
            game.Manager.AddDamageSplash(1, 0.4f, player.Position + new Vector3(0, distance, 0), 100);
            Assert.Equal(energyLeft, Field<float>(player, "energy"), 4);
            // Even the full 0.4 leaves 0.1, so the craft survives every case.
            Assert.True(player.IsAlive);
        }

        [Fact]
        public void BlastersChargeAtSixTenthsASecondAndStayEmptyWithoutEnergy()
        {
            GameHarness game = GameHarness.Reset();
            // After PowerupSpawnTime, so shots cost energy; nothing spawns before 32.
            Ship player = game.StartLevel(25f);
            // The charge starts at 0.1 when the level starts.
            Assert.Equal(0.1f, player.PositiveCharge, 4);
            game.Run(0.5);
            // 0.1 + 0.6 × 0.5 = 0.4 after half a second.
            Assert.Equal(0.4f, player.PositiveCharge, 3);
            game.Run(1.1);
            // Another 1.1 s would give 1.06, but the charge stops at 1.
            Assert.Equal(1f, player.PositiveCharge);

            // The second trigger value drives the positive blaster, which fires on the first step
            // of a pull.
            GamePadStandIn.SetTriggers(0, 1);
            game.Step();
            Assert.Equal(1u, player.ShotsFired);
            Assert.Equal(1 - GameOptions.BlasterEnergy, player.PositiveEnergy, 4);
            // Firing drops the charge back to 0.1 and leaves the negative blaster's charge at 1.
            Assert.Equal(0.1f, player.PositiveCharge, 4);
            Assert.Equal(1f, player.NegativeCharge);

            GamePadStandIn.SetTriggers(0, 0);
            // With only 0.1 energy and 1.5 s to recharge, the next pull still fires and drains the
            // pool to exactly 0.
            player.PositiveEnergy = 0.1f;
            game.Run(1.5);
            GamePadStandIn.SetTriggers(0, 1);
            game.Step();
            Assert.Equal(0f, player.PositiveEnergy);
            game.Run(1.5);
            // With the pool empty the charge stays at 0 and the held trigger fires no more shots.
            Assert.Equal(0f, player.PositiveCharge);
            Assert.Equal(2u, player.ShotsFired);
        }

        [Fact]
        public void OneShotDelayServesBothBlastersAndShortensWithSpinEitherWay()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(2f);
            // Blasters is read by name to see the one shot delay counter.
            Blasters blasters = Field<Blasters>(player, "ShipBlasters");
            game.Step();
            // With no spin the rate is one shot a second.
            Assert.Equal(1f, player.FiringRate);

            GamePadStandIn.SetTriggers(0, 1);
            game.Step();
            // The shot sets the delay to 1 / FiringRate = 1 s, and it already reads one frame less
            // after the step that fired.
            Assert.Equal(1 - frame, blasters.ShotDelayer, 3);
            game.RunUntil(() => player.ShotsFired == 2, 1.1);
            // The held trigger has spun the craft up, and the period shortens as 1 − |spin| ×
            // frFactor.
            Assert.Equal(1 - Math.Abs(player.SpinVelocity) * GameOptions.frFactor, 1 / player.FiringRate, 4);
            Assert.Equal(1 / player.FiringRate - frame, blasters.ShotDelayer, 2);

            // Halfway through the delay, a fresh pull of the left trigger fires and restarts it.
            game.Run(0.4);
            // The left trigger goes from 0 to 0.5, a fresh pull, while the right one stays held.
            GamePadStandIn.SetTriggers(0.5f, 1);
            game.Step();
            Assert.Equal(3u, player.ShotsFired);
            // The single ShotDelayer restarts at the full period less a frame, so both blasters
            // wait on it again.
            Assert.Equal(1 / player.FiringRate - frame, blasters.ShotDelayer, 2);

            GamePadStandIn.SetTriggers(1, 0);
            game.Run(2);
            // The left trigger alone spins the craft the other way; the rate uses the size of the
            // spin, so a negative spin shortens the period just the same.
            Assert.True(player.SpinVelocity < -20);
            Assert.Equal(1 - Math.Abs(player.SpinVelocity) * GameOptions.frFactor, 1 / player.FiringRate, 4);
        }

        [Fact]
        public void StabilityDriftsATenthASecondTowardTheSetPoint()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(2f);
            // From 0.5 toward the higher set point, one second adds 0.1.
            player.Stabilization = 0.5f;
            game.Run(1);
            Assert.Equal(0.6f, player.Stabilization, 2);
            player.StableSetPoint = 0.2f;
            game.Run(1);
            // With the set point lowered to 0.2, one second takes 0.1 off, from 0.6 to 0.5.
            Assert.Equal(0.5f, player.Stabilization, 2);
            game.Run(4);
            // Four more seconds could take 0.4 off, but the drift stops at the set point, about
            // 0.2.
            Assert.InRange(player.Stabilization, 0.19f, 0.21f);
        }

        /// <summary>
        /// The first row is before the tutorial quark is dealt with: no sound plays and nothing
        /// changes. The next two have 0.3 in one pool and are refused with menu_change; the last
        /// has 0.31 in both and clears the quark.
        /// </summary>
        [Theory]
        [InlineData(11f, 1f, 1f, null)]
        [InlineData(20.5f, 0.3f, 1f, "menu_change")]
        [InlineData(20.5f, 1f, 0.3f, "menu_change")]
        [InlineData(20.5f, 0.31f, 0.31f, "neutralizer")]
        public void TheNeutralizerWaitsForTheTutorialAndNeedsBothPoolsAboveItsCost(float restartTime, float positive, float negative, string cue)
        {
            GameHarness game = GameHarness.Reset();
            // The tutorial quark stops the clock at 12; the practice quark comes at 21.
            Ship player = game.StartLevel(restartTime);
            game.RunUntil(() => game.Spawned().Count > 0);
            EnemyShip quark = game.Spawned()[0];
            player.PositiveEnergy = positive;
            player.NegativeEnergy = negative;
            // Cues already playing are noted so only the ones the press starts are compared.
            Cue[] playing = game.Cues().ToArray();
            // Both shoulders are held for one step, then released so no later step sees them.
            GamePadStandIn.Press(Buttons.LeftShoulder | Buttons.RightShoulder);
            game.Step();
            GamePadStandIn.Release(Buttons.LeftShoulder | Buttons.RightShoulder);

            bool cleared = cue == "neutralizer";
            // Only a neutralizer that fires takes its cost from both pools; a refusal takes
            // nothing.
            float cost = cleared ? GameOptions.NeutralizerEnergy : 0;
            Assert.Equal(!cleared, quark.IsAlive);
            Assert.Equal(positive - cost, player.PositiveEnergy, 4);
            Assert.Equal(negative - cost, player.NegativeEnergy, 4);
            List<string> started = game.Cues().Except(playing).Select(c => c.Name).ToList();
            // menu_change plays only on a refusal; before the tutorial allows the neutralizer, no
            // sound starts at all.
            Assert.Equal(cue == "menu_change", started.Contains("menu_change"));
            Assert.Equal(cleared, started.Contains("neutralizer"));
        }

        [Fact]
        public void EnemyControlsStayOnTheirSpheresAndRepeatForTheSameSeed()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(2f);

            // The scouts' random flight: a start inside the shell and a path set by the seed.
            Vector3 start = RandomSphericalControl.GetRandomPointInSphere(100, 550, 7600);
            Assert.InRange(start.Length(), 100, 550);
            // The same arguments give the same point again.
            Assert.Equal(start, RandomSphericalControl.GetRandomPointInSphere(100, 550, 7600));
            // scout and twin share every argument; other differs only in the first, 3800 against
            // 3801.
            RandomSphericalControl scout = new RandomSphericalControl(3800, start.Length(), start);
            RandomSphericalControl twin = new RandomSphericalControl(3800, start.Length(), start);
            RandomSphericalControl other = new RandomSphericalControl(3801, start.Length(), start);
            bool differs = false;
            // 300 frames, 5 s: the twins match every frame and keep the start's radius, while the
            // third has to leave their path at least once.
            for (int i = 0; i < 300; i++)
            {
                scout.Update(frame);
                twin.Update(frame);
                other.Update(frame);
                Vector3 position = scout.GetPosition(frame);
                Assert.Equal(position, twin.GetPosition(frame));
                Assert.Equal(start.Length(), position.Length(), 2);
                differs |= position != other.GetPosition(frame);
            }
            Assert.True(differs);
            // Over the 5 s the scout has moved more than 50 units from its start.
            Assert.True(Vector3.Distance(start, scout.GetPosition(0)) > 50);

            // The leaper holds still, winds its spin up to 15, and every 5 s jumps on its sphere.
            LeaperControl leaper = new LeaperControl(game.Manager, 5000, 400, new Vector3(0, 400, 0));
            // 295 frames is just under 5 s: the leaper has not moved and its spin has reached 15.
            for (int i = 0; i < 295; i++)
                leaper.Update(frame);
            Assert.Equal(new Vector3(0, 400, 0), leaper.Position);
            Assert.Equal(15f, leaper.GetSpinVelocity());
            // Ten more frames cross 5 s: it has jumped to another point at radius 400 and its spin
            // has dropped below 1.
            for (int i = 0; i < 10; i++)
                leaper.Update(frame);
            Assert.NotEqual(new Vector3(0, 400, 0), leaper.Position);
            Assert.Equal(400f, leaper.Position.Length(), 2);
            Assert.True(leaper.GetSpinVelocity() < 1);
            LeaperControl leaperTwin = new LeaperControl(game.Manager, 5000, 400, new Vector3(0, 400, 0));
            // One update of 5 s lands on the same point as the 305 frame-sized ones.
            leaperTwin.Update(5);
            Assert.Equal(leaper.Position, leaperTwin.Position);

            // The tank closes in under the craft, on its own sphere.
            TankControl tank = new TankControl(6000, 200, new Vector3(200, 0, 0), game.Manager);
            Vector3 at = Vector3.Zero;
            // 360 frames, 6 s of updates.
            for (int i = 0; i < 360; i++)
            {
                tank.Update(frame);
                at = tank.GetPosition(frame);
            }
            Assert.Equal(200f, at.Length(), 2);
            // The tank ends within about 18° of the craft's direction, a dot above 0.95, while
            // keeping radius 200.
            Assert.True(Vector3.Dot(Vector3.Normalize(at), Vector3.Normalize(player.Position)) > 0.95f);
        }

        [Fact]
        public void QuarksFlyTheirMirroredWaypointLoopAtTheirSpeed()
        {
            GameHarness game = GameHarness.Reset();
            // The practice quark at 21 flies Waypoints0 mirrored in X and Y at speed 100.
            game.StartLevel(20.5f);
            game.RunUntil(() => game.Spawned().Count > 0);
            EnemyShip quark = game.Spawned()[0];
            // It appears at (-300, 0, 0) and, a second later, heads along (1, −1, 0) toward (0,
            // −300, 0).
            Assert.Equal(new Vector3(-300, 0, 0), quark.Position);
            game.Run(1);
            Assert.Equal(100f, quark.Velocity.Length(), 2);
            // A dot of 1 means the heading is exactly the diagonal toward the next waypoint.
            Assert.Equal(1f, Vector3.Dot(Vector3.Normalize(quark.Velocity), Vector3.Normalize(new Vector3(1, -1, 0))), 4);
            // At the next waypoint, (0, -300, 0), it turns for the one after, (300, 0, 0).
            game.RunUntil(() => Vector3.Dot(quark.Velocity, new Vector3(1, 1, 0)) > 10, 4);
            // The turn must come within 12 units of the waypoint.
            Assert.InRange(Vector3.Distance(quark.Position, new Vector3(0, -300, 0)), 0, 12);
        }

        [Fact]
        public void EnemyWeaponsChargeAtTheirOwnRates()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(2f);
            GameManager manager = game.Manager;

            // The scout's gun: 0.2 a second above a 0.1 floor; ready after 1.5 s, then 1 s a shot.
            RugoidWeapon gun = new RugoidWeapon(manager, manager.projectileModels[0], Matrix.Identity);
            // From empty, 1 s at 0.2 a second gives 0.2, not yet ready.
            gun.Update(1, Matrix.Identity);
            Assert.Equal(0.2f, gun.WeaponCharge, 3);
            Assert.False(gun.IsCharged());
            gun.Update(0.6f, Matrix.Identity);
            // 0.6 s more adds 0.12, and 0.32 is past the ready level.
            Assert.Equal(0.32f, gun.WeaponCharge, 3);
            Assert.True(gun.IsCharged());
            gun.Fire(GameOptions.ScoutProjectileSpeed, Vector3.Zero);
            // Firing empties the charge.
            Assert.Equal(0f, gun.WeaponCharge);
            gun.Update(0.01f, Matrix.Identity);
            // The first update after firing reads 0.1, the floor, rather than 0.002.
            Assert.Equal(0.1f, gun.WeaponCharge, 4);
            gun.Update(0.98f, Matrix.Identity);
            // 0.1 + 0.2 × 0.98 = 0.296 is short; 0.02 s more brings 0.3 and the gun is ready about
            // 1 s after the shot.
            Assert.False(gun.IsCharged());
            gun.Update(0.02f, Matrix.Identity);
            Assert.True(gun.IsCharged());

            // The tank's gun fills over TankChargeTime and is ready only once full.
            TankWeapon cannon = new TankWeapon(manager, manager.projectileModels[0], Matrix.Identity);
            int frames = 0;
            // Counts frames until full: 240 frames is 4 s at 60 a second, with a frame of slack
            // either way.
            for (; !cannon.IsCharged(); frames++)
                cannon.Update(frame, Matrix.Identity);
            Assert.InRange(frames, 239, 241);
            Assert.Equal(1f, cannon.WeaponCharge);

            // The leaper's beam comes on only above 13, and strikes 700 out along its axis.
            LeaperWeapon beam = new LeaperWeapon(manager, Matrix.Identity);
            beam.WeaponCharge = 13;
            // Exactly 13 leaves the beam off and the craft alive; the charge has to be strictly
            // above 13.
            beam.Update(frame, Matrix.Identity);
            Assert.False(beam.Beam.Enabled);
            Assert.True(player.IsAlive);
            beam.WeaponCharge = 13.01f;
            beam.Update(frame, Matrix.Identity);
            Assert.True(beam.Beam.Enabled);
            // Just past 13 the beam comes on in the same update and destroys the craft where it
            // started the level.
            Assert.False(player.IsAlive);
        }

        [Fact]
        public void ShotsEndOnTheFirstEnemyOrCraftTheyReachOrAtTheirDestination()
        {
            GameHarness game = GameHarness.Reset();
            Ship player = game.StartLevel(11f);
            game.RunUntil(() => game.Spawned().Count > 0);
            EnemyShip quark = game.Spawned()[0];
            LinkedList<Projectile> shots = Field<LinkedList<Projectile>>(Field<ProjectileManager>(game.Manager, "projectile"), "projectiles");
            // Each test shot starts 100 units to one side of its target point and is sent to 100
            // units past it on the other side.
            Vector3 across = new Vector3(0, 0, 100);
            // Owner 0 is the craft and 1 an enemy, as the cases below show; at speed 1000 the 200
            // units take 0.2 s, passing the target point at 0.1 s.
            Action<int, float, Vector3> fire = (owner, damage, through) => game.Manager.AddProjectile(ProjectileType.Blaster,
                owner, Matrix.CreateTranslation(through + across), 1000, damage, through - across, RenderTechnique.ViewMapping);

            // An enemy's shot passes through the quark and ends at its destination, 0.2 s away.
            fire(1, 1, quark.Position);
            game.Run(0.15);
            // At 0.15 s the enemy's shot has gone past the quark and is still flying.
            Assert.Single(shots);
            game.Run(0.1);
            // By 0.25 s it has reached its destination and ended; the quark is untouched.
            Assert.Empty(shots);
            Assert.True(quark.IsAlive);

            // The craft's shots end on the quark and damage it: 0.3 of its 0.5, then twice 0.3 in
            // the same frame, which destroys it once.
            fire(0, 0.3f, quark.Position);
            game.Run(0.1);
            Assert.Empty(shots);
            // 0.3 of the quark's 0.5 leaves 0.2.
            Assert.True(quark.IsAlive);
            fire(0, 0.3f, quark.Position);
            fire(0, 0.3f, quark.Position);
            game.Run(0.1);
            // 0.6 in one frame is more than the 0.2 left.
            Assert.False(quark.IsAlive);
            // The points are added once even though two shots hit in that frame.
            Assert.Equal(GameOptions.QuarkPoints, player.Score);

            game.Run(0.1);
            // An enemy shot through the craft's position with damage 1 destroys it at 0.1 s.
            fire(1, 1, player.Position);
            game.Run(0.1);
            Assert.Empty(shots);
            Assert.False(player.IsAlive);
        }
    }
}
