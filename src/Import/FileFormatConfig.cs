using System;
using System.Collections.Generic;

namespace EyeSim.Import
{
    /// <summary>
    /// The keywords a file format knows: single ones (a later line replaces an earlier one) and
    /// repeatable ones (every line is kept). Keywords match regardless of case; a line whose first
    /// word is not listed is an unlisted line.
    /// </summary>
    public class FileFormatConfig
    {
        private readonly HashSet<string> singleKeywords;
        private readonly HashSet<string> listKeywords;

        public FileFormatConfig(IEnumerable<string> singleKeywords, IEnumerable<string> listKeywords)
        {
            this.singleKeywords = new HashSet<string>(singleKeywords, StringComparer.OrdinalIgnoreCase);
            this.listKeywords = new HashSet<string>(listKeywords, StringComparer.OrdinalIgnoreCase);
        }

        public bool IsListed(string keyword) => singleKeywords.Contains(keyword) || listKeywords.Contains(keyword);

        public bool IsRepeatable(string keyword) => listKeywords.Contains(keyword);

        // .sim: every other first word names a robot or object to place.
        public static readonly FileFormatConfig SimConfig = new FileFormatConfig(
            new[] { "world", "revolute_speed_scale", "prismatic_speed_scale" },
            new[] { "robot", "object", "settings" });

        // Text robot files (.robi and others); an Ackermann robot has a wheel and an axel line per
        // axle, a differential one reads its single wheel line.
        public static readonly FileFormatConfig RobotConfig = new FileFormatConfig(
            new[] { "name", "model", "scale", "mass", "drive", "axis", "lidar", "camera", "buoyancy", "parameters", "gripper", "manipulator_scale" },
            new[] { "collider", "psd", "wheel", "axel", "thruster" });

        // .esObj objects.
        public static readonly FileFormatConfig InanimateObjectConfig = new FileFormatConfig(
            new[] { "model", "name", "scale", "mass", "fixed" },
            new[] { "collider" });

        // .wld worlds: wall lines start with a number and are unlisted.
        public static readonly FileFormatConfig WorldConfig = new FileFormatConfig(
            new[] { "floor" },
            Array.Empty<string>());
    }
}
