using System.IO;
using System.Linq;
using EyeSim;
using EyeSim.Import;
using EyeSim.World;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Worlds as a simulation opens them (mazes, .wld files, the default world and floor) and the Save menu.
    public class WorldTests
    {
        [Fact]
        public void MazeWldAndDefaultWorldsBuildTheirFloorsAndWalls()
        {
            Scene.Start();
            // A maze of three 360 mm cells a side: a wall for each | and _ of its drawing.
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/test.sim"));
            WorldContainer world = WorldManager.Instance.Environment;
            Assert.Equal(14, world.walls.Count);
            Assert.Contains("360 360 360 720", Lines(world));     // the | inside the middle row
            Assert.Contains("360 360 720 360", Lines(world));     // the _ under the middle row's middle cell
            AssertFloor(world, 1080, 1080);
            // Its spawn label keeps its case: lowercase is a spawn point, uppercase a goal.
            MazeImporter maze = new MazeImporter(TestSetup.DataFile("Sim/maze.maz"));
            maze.LoadMaze().Destroy();
            Assert.Equal('a', maze.SpawnPoints.Single().Label);
            // A decimal cell size reads the same where the locale writes decimals with a comma.
            string small = Path.Combine(Directory.CreateTempSubdirectory().FullName, "small.maz");
            File.WriteAllText(small, " _\n|_|\n200.4\n");
            TestSetup.WithDecimalComma(() => world = new MazeImporter(small).LoadMaze());
            world.Destroy();
            AssertFloor(world, 200, 200);

            // A .wld world: the floor and walls it lists, with the size and colour given.
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/room.sim"));
            world = WorldManager.Instance.Environment;
            Assert.Equal(new[] { "0 0 1500 0", "500 200 500 800" }, Lines(world));
            Transform red = world.walls[1].transform;
            Assert.True(red.localScale == new Vector3(0.6f, 0.3f, 0.05f));
            Assert.Equal(0.15f, red.position.y, 3);                // standing on the floor
            Assert.Equal(Color.red, world.walls[1].Color);
            AssertFloor(world, 1500, 1000);

            // No world line: the default sim's world, a 2 m floor inside four walls.
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/noworld.sim"));
            world = WorldManager.Instance.Environment;
            Assert.Equal(4, world.walls.Count);
            AssertFloor(world, 2000, 2000);

            // Nor a default sim: a flat floor with no walls.
            string defaultSim = Path.Combine(Application.streamingAssetsPath, "default.sim");
            File.Move(defaultSim, defaultSim + ".off");
            try { ImportWrapper.ImportSim(TestSetup.DataFile("Sim/noworld.sim")); }
            finally { File.Move(defaultSim + ".off", defaultSim); }
            world = WorldManager.Instance.Environment;
            Assert.Empty(world.walls);
            Assert.NotNull(world.floor);
            Assert.Equal(1, ObjectManager.Instance.RobotCount);
        }

        [Fact]
        public void SaveMenuWritesAWorldThatOpensWithTheSameWalls()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/test.sim"));   // the maze
            string[] walls = Lines(WorldManager.Instance.Environment);
            string folder = Directory.CreateTempSubdirectory().FullName;

            // The dialog's name without an extension: the menu adds .wld.
            Dialog.Answer(Path.Combine(folder, "saved"), () => Ui.Click("MenuBar/File/Dropdown/Save World..."));
            Assert.True(File.Exists(Path.Combine(folder, "saved.wld")));

            File.WriteAllText(Path.Combine(folder, "saved.sim"), "world saved.wld\n");
            Dialog.Answer(Path.Combine(folder, "saved.sim"), () => Ui.Click("MenuBar/File/Dropdown/Open Simulation..."));
            Assert.Equal(walls, Lines(WorldManager.Instance.Environment));
            AssertFloor(WorldManager.Instance.Environment, 1080, 1080);
        }

        // Each wall as "x1 z1 x2 z2" in mm, its lower end first, in order.
        static string[] Lines(WorldContainer world) => world.walls.Select(wall =>
        {
            Vector3 half = wall.transform.right * (wall.transform.localScale.x / 2f);
            var ends = new[] { wall.transform.position - half, wall.transform.position + half }
                .Select(p => (x: Mathf.RoundToInt(p.x * 1000f), z: Mathf.RoundToInt(p.z * 1000f)));
            return string.Join(" ", ends.OrderBy(p => p).Select(p => $"{p.x} {p.z}"));
        }).OrderBy(line => line, System.StringComparer.Ordinal).ToArray();

        // The floor reaches from the origin to (x, z) mm.
        static void AssertFloor(WorldContainer world, int x, int z)
        {
            Bounds bounds = world.floor.GetComponent<Renderer>().bounds;
            Assert.Equal((0, 0, x, z), (Mathf.RoundToInt(bounds.min.x * 1000f), Mathf.RoundToInt(bounds.min.z * 1000f),
                                        Mathf.RoundToInt(bounds.max.x * 1000f), Mathf.RoundToInt(bounds.max.z * 1000f)));
        }
    }
}
