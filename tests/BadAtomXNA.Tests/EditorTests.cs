using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static BadAtomXNA.Tests.GameHarness;

namespace BadAtomXNA.Tests
{
    [Collection("Game")]
    public class EditorTests
    {
        /// <summary>
        /// The editor's save folder, relative to the working directory (the test output folder).
        /// </summary>
        const string Folder = "C:/Bad Atom XNA/Bad Atom XNA/Content/WaypointFiles/";

         /// <summary>
         /// The key is down for one frame and up for the next, so it is new on exactly one frame.
         /// </summary>
         static void Press(GameHarness game, params Keys[] keys)
        {
            foreach (Keys key in keys)
                game.KeyDown(key);
            game.Step();
            foreach (Keys key in keys)
                game.KeyUp(key);
            game.Step();
        }

        static void Hold(GameHarness game, Keys key, double seconds)
        {
            game.KeyDown(key);
            game.Run(seconds);
            game.KeyUp(key);
        }

        static void RemoveSaveFolder()
        {
            // On a system without drive letters, the save path's "C:" is an ordinary folder under
            // the output folder. Deleting it removes every saved file, before and after each test.
            string root = Path.Combine(AppContext.BaseDirectory, "C:");
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        static EditorCursor WaitForCursor(GameHarness game)
        {
            // Waits for the level to be active in editor mode and for the player to appear within
            // 2 s. It then runs one more frame before taking the cursor.
            game.RunUntil(() => game.Top is GameplayScreen && game.Top.ScreenState == ScreenState.Active);
            Assert.Equal(GameMode.LevelCreation, game.Manager.GameMode);
            game.RunUntil(() => game.Manager.Player.IsAlive, 2);
            game.Step();
            return game.Manager.Player.EditCursor;
        }

        [Fact]
        public void EditorFromTheMenuAddsRemovesAndSavesWaypointsAndFliesATestQuark()
        {
            // First a level from 30 s, left with its enemies queued, as a player may have done.
            GameHarness game = GameHarness.Reset();
            // Starting from 30 s leaves enemies queued. After Reset, the editor must still spawn
            // only its test quark.
            game.Manager.RestartTime = GameOptions.NoTutorialStartTime;
            game.Screens.AddScreen(new GameplayScreen(GameMode.SinglePlayer, 1));
            game.RunUntil(() => game.Top is GameplayScreen && game.Top.ScreenState == ScreenState.Active);
            game = GameHarness.Reset();
            RemoveSaveFolder();
            try
            {
                // From the first entry, up wraps to the last one.
                game.Tap(Buttons.DPadUp);               // wraps round to "Level Editor"
                game.Tap(Buttons.A);
                game.RunUntil(() => game.Has<LoadingScreen>(), 1);
                EditorCursor cursor = WaitForCursor(game);
                List<Waypoint> points = Field<WaypointList>(cursor, "Waypoints").Waypoints;

                game.Tap(Buttons.A);                    // 50 from the centre
                // The cursor moves 60 units per second. One second of Down takes it from 50 to
                // 110, and 0.5 s of Up brings it to 80.
                Hold(game, Keys.Down, 1);               // out to 110
                Press(game, Keys.Insert);
                Hold(game, Keys.Up, 0.5);               // in to 80
                game.Tap(Buttons.A);
                game.Tap(Buttons.B);
                Press(game, Keys.Insert);
                Press(game, Keys.Insert);
                Press(game, Keys.Delete);
                // Lengths are rounded because held keys move the cursor in frame-sized steps.
                Assert.Equal(new[] { 50f, 110f, 80f }, points.Select(p => (float)Math.Round(p.point.Length())));

                Press(game, Keys.LeftControl, Keys.S);
                WaypointList loaded = WaypointList.Load(Folder + "Waypoints0.xml");
                Assert.Equal(points.Select(p => p.point), loaded.Waypoints.Select(p => p.point));

                // P: the enemy manager spawns a quark at the first point, and it flies to the next.
                Press(game, Keys.P);
                EnemyShip quark = Field<List<EnemyShip>>(game.Manager.enemyManager, "SpawnedEnemies").Single();
                Assert.IsType<Quark>(quark);
                float start = Vector3.Distance(quark.Position, points[1].point);
                // The quark starts near the first point, no more than 60 from the second. Closing
                // about 20 in 0.1 s is roughly 200 units per second.
                Assert.InRange(start, 55f, 60f);
                game.Run(0.1);
                Assert.InRange(Vector3.Distance(quark.Position, points[1].point), start - 21f, start - 19f);
            }
            finally
            {
                RemoveSaveFolder();
            }
        }

        [Fact]
        public void FirstPointStaysTheStartAndEachSaveGoesToTheNextFile()
        {
            GameHarness game = GameHarness.Reset();
            RemoveSaveFolder();
            try
            {
                game.Manager.RestartTime = GameOptions.InitRestartTime;
                game.Screens.AddScreen(new GameplayScreen(GameMode.LevelCreation, 1));
                EditorCursor cursor = WaitForCursor(game);
                List<Waypoint> points = Field<WaypointList>(cursor, "Waypoints").Waypoints;

                // A held key adds one point; the first point is the start and cannot be removed.
                Hold(game, Keys.Insert, 0.5);
                game.Step();
                Assert.Single(points);
                Vector3 start = Field<Vector3>(cursor, "WaypointsStart");
                Assert.Equal(points[0].point, start);
                game.Tap(Buttons.B);
                // Delete leaves the start point in place.
                Press(game, Keys.Delete);
                Assert.Single(points);
                Hold(game, Keys.Down, 0.5);
                Press(game, Keys.Insert);
                Assert.Equal(2, points.Count);
                Assert.Equal(start, Field<Vector3>(cursor, "WaypointsStart"));

                // Only the left Control saves; each save takes the next number.
                Press(game, Keys.RightControl, Keys.S);
                // Right Control with S saves nothing, so the folder is not even created.
                Assert.False(Directory.Exists(Folder));
                Press(game, Keys.LeftControl, Keys.S);
                Assert.Equal("Flight Path Saved to: Waypoints0.xml", Field<string>(cursor, "Message"));
                game.Tap(Buttons.B);
                Press(game, Keys.LeftControl, Keys.S);
                Assert.Equal("Flight Path Saved to: Waypoints1.xml", Field<string>(cursor, "Message"));
                // Each file keeps what the list held when it was saved.
                Assert.Equal(2, WaypointList.Load(Folder + "Waypoints0.xml").Waypoints.Count);
                Assert.Single(WaypointList.Load(Folder + "Waypoints1.xml").Waypoints);
            }
            finally
            {
                RemoveSaveFolder();
            }
        }
    }
}
