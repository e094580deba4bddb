/*
 * Round-trips a hand-written world file through the importer and exporter twice and checks that
 * the walls and the floor header survive. The comment and blank lines are dropped from the header
 * lines. A wall line's fields after its four coordinates are written back as given.
 */
using System.IO;
using System.Linq;
using EyeSim.Export;
using EyeSim.Import;
using EyeSim.World;
using Xunit;

namespace Tests
{
    public class WorldFileTests
    {
        [Fact]
        public void SavedWorldLoadsBackWithTheSameWallsAndHeader()
        {
            Scene.Start();
            string source = Path.GetTempFileName() + ".wld", saved = Path.GetTempFileName() + ".wld";
            File.WriteAllText(source, "# made by hand\n\nfloor 3000 2000\n\n0 0 3000 0\n" +
                                      "500 500 500 1500 20 300 255 0 0\n");

            WorldContainer world = new WorldImporter(source).LoadWorld();
            Assert.Equal(new[] { "floor 3000 2000" }, world.SourceHeaderLines);
            WorldExporter.Save(world, saved);
            WorldContainer reloaded = new WorldImporter(saved).LoadWorld();
            WorldExporter.Save(reloaded, source);

            // Wall lines are the ones that start with a digit; header and comment lines start
            // otherwise.
            string[] Walls(string path) => File.ReadAllLines(path).Where(l => l.Length > 0 && char.IsDigit(l[0])).ToArray();
            Assert.Equal(2, Walls(saved).Length);
            // The reloaded world is saved over the source, so this checks that a second save
            // repeats the first.
            Assert.Equal(Walls(saved), Walls(source));
            Assert.Contains("500 500 500 1500 20 300 255 0 0", Walls(saved));
            Assert.Equal(world.SourceHeaderLines, reloaded.SourceHeaderLines);
            world.Destroy();
            reloaded.Destroy();
        }
    }
}
