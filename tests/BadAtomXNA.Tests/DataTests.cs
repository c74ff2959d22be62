using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace BadAtomXNA.Tests
{
    /// <summary>
    /// The shared collection runs these tests one after another with the other tests that drive the
    /// single game.
    /// </summary>
    [Collection("Game")]
    public class DataTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh folder, and Dispose removes it with everything in it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "tstory-data-" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Saves a longer list and then the given one over it, and loads the file back.
        /// </summary>
        T SaveOverAndLoad<T>(string name, Func<T> make, Action<T> addOne, Func<T, string, bool> save, Func<string, T> load)
        {
            // Saving two extra items first and then the one-item list checks that a save replaces
            // the file. A leftover tail from the longer save would break the load or add items.
            string file = Path.Combine(folder, name);
            T longer = make();
            addOne(longer);
            addOne(longer);
            Assert.True(save(longer, file));
            Assert.True(save(make(), file));
            return load(file);
        }

        static void Same<T>(IEnumerable<T> expected, IEnumerable<T> actual)
        {
            // SequenceEqual uses each type's Equals. The loaded items are new instances, so they
            // must compare by value.
            Assert.True(expected.SequenceEqual(actual), "loaded list differs");
        }

        [Fact]
        public void LevelListsSaveAndLoadBack()
        {
            Enemy enemy = new Enemy("Quark1", "wave1", "nQuark", 120, 32, 20, 10, 11, "Content/WaypointFiles/Waypoints1.xml", -1, 1, -1);
            EnemyList enemies = SaveOverAndLoad("enemies.xml",
                () => { EnemyList l = new EnemyList(); l.enemies.Add(enemy); return l; },
                l => l.enemies.Add(new Enemy()), (l, f) => l.Save(f), EnemyList.Load);
            Same(new[] { enemy }, enemies.enemies);

            Narrative line = new Narrative(7, 31, "ep1_start", "Episode 1", "two", "three", 4, 1, 0);
            NarrativeList narratives = SaveOverAndLoad("narrative.xml",
                () => { NarrativeList l = new NarrativeList(); l.narratives.Add(line); return l; },
                l => l.narratives.Add(new Narrative(1, 2, "a long cue name", "a long line", "", "", 4, 0, 0)),
                (l, f) => l.Save(f), NarrativeList.Load);
            Same(new[] { line }, narratives.narratives);

            Slide slide = new Slide("slide1", "sb1_intro", 4);
            StoryboardList slides = SaveOverAndLoad("storyboard.xml",
                () => { StoryboardList l = new StoryboardList(); l.slides.Add(slide); return l; },
                l => l.slides.Add(new Slide("slide2", "sb1_threat", 3)), (l, f) => l.Save(f), StoryboardList.Load);
            Same(new[] { slide }, slides.slides);

            Light light = new Light(new Vector3(1, 2, 3), 500, new Vector3(0.5f, 0.25f, 1));
            LightList lights = SaveOverAndLoad("lights.xml",
                () => { LightList l = new LightList { ambient = new Vector3(0.1f, 0.2f, 0.3f) }; l.lights.Add(light); return l; },
                l => l.lights.Add(new Light()), (l, f) => l.Save(f), LightList.Load);
            Assert.Equal(new Vector3(0.1f, 0.2f, 0.3f), lights.ambient);
            Same(new[] { light }, lights.lights);

            Waypoint point = new Waypoint("Waypoint", new Vector3(300, -20, 5));
            WaypointList points = SaveOverAndLoad("waypoints.xml",
                () => { WaypointList l = new WaypointList(); l.waypoints.Add(point); return l; },
                l => l.waypoints.Add(new Waypoint("Other", Vector3.One)), (l, f) => l.Save(f, folder), WaypointList.Load);
            Same(new[] { point }, points.Waypoints);
            // GetPoint looks a point up by its name.
            Assert.Equal(point.point, points.GetPoint("Waypoint"));
        }

        [Fact]
        public void MissingFileLoadsAsNull()
        {
            string missing = Path.Combine(folder, "missing.xml");
            // A missing file loads as null rather than throwing.
            Assert.Null(EnemyList.Load(missing));
            Assert.Null(NarrativeList.Load(missing));
            Assert.Null(StoryboardList.Load(missing));
            Assert.Null(LightList.Load(missing));
            Assert.Null(WaypointList.Load(missing));

            // A level without an enemy file loads no enemies.
            EnemyManager enemies = GameHarness.Instance.Manager.enemyManager;
            // The private enemies array is read by reflection. A missing file leaves it empty, not
            // null.
            enemies.LoadEnemies(missing);
            Assert.Empty(GameHarness.Field<Enemy[]>(enemies, "enemies"));
        }
    }
}
