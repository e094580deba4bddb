/*
 * Reads arm.json into its DTOs and checks the drive, the single manipulator's joints and the
 * collider. It then shows that an otherwise identical file throws when it has an unknown member or
 * an unknown type name.
 */
using System.IO;
using EyeSim.Robots.Data;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class RobiFileLoaderTests
    {
        [Fact]
        public void ReadsManipulatorRobotWithItsJoints()
        {
            // The loader picks the subtypes asserted below from the file's type values.
            RobiFileDTO robot = RobiFileLoader.LoadRobiFromFile(TestSetup.DataFile("arm.json"));

            Assert.Equal("TestArm", robot.Name);
            var drive = Assert.IsType<ArticulatedDriveDTO>(robot.Drive);
            var segments = Assert.Single(drive.Manipulators).Segments;
            Assert.Equal(90, Assert.IsType<RevoluteJointDTO>(segments[0].Joint).MaxAngles.Y);
            Assert.Equal(50, Assert.IsType<PrismaticJointDTO>(segments[1].Joint).MaxExtension);
            Assert.IsType<BoxColliderDTO>(Assert.Single(robot.Colliders));
        }

        /// <summary>
        /// The first case adds a member that the format lacks, and the other two replace a type
        /// value with one it does not know.
        /// </summary>
        [Theory]
        [InlineData("\"name\": \"TestArm\"", "\"name\": \"TestArm\", \"colour\": \"red\"")]
        [InlineData("\"type\": \"prismatic\"", "\"type\": \"telescopic\"")]
        [InlineData("\"type\": \"manipulator\"", "\"type\": \"hovercraft\"")]
        public void RejectsUnknownMemberOrType(string original, string replacement)
        {
            // The random name keeps runs from colliding. The extension is upper-case.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".JSON");
            File.WriteAllText(path, File.ReadAllText(TestSetup.DataFile("arm.json")).Replace(original, replacement));

            // The failure must be Newtonsoft's JsonSerializationException, not a load that
            // silently skips the bad part.
            Assert.Throws<JsonSerializationException>(() => RobiFileLoader.LoadRobiFromFile(path));
        }
    }
}
