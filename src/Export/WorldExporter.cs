using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using EyeSim.World;
using UnityEngine;

namespace EyeSim.Export
{
    /// <summary>
    /// Serialises the current editor state back into a world text file. The
    /// output is a header (preserved verbatim when the loaded world has one,
    /// otherwise synthesised from the current floor size) followed by one
    /// line per wall in its current transform.
    /// </summary>
    public static class WorldExporter
    {
        /// <summary>
        /// Writes the world to a file, atomically (writes a .tmp sibling then replaces).
        /// </summary>
        public static void Save(WorldContainer world, string path)
        {
            if (world == null) throw new InvalidOperationException("No environment is loaded.");

            StringBuilder sb = new StringBuilder();

            // The timestamp uses the invariant culture, so the format does not change with the
            // machine's locale.
            sb.Append("# World file created ").Append(DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture))
              .Append("\n").Append("\n");
            foreach (string line in HeaderLines(world))
            {
                sb.Append(line).Append("\n");
            }
            sb.Append("\n");

            foreach (Wall wall in world.walls)
            {
                // Null entries in the wall list are skipped rather than written.
                if (wall != null) sb.Append(WallLine(wall)).Append("\n");
            }

            string tmpPath = path + ".tmp";
            // UTF-8 without a byte-order mark. Writing to the temp file first means a failed write
            // leaves any existing file untouched.
            File.WriteAllText(tmpPath, sb.ToString(), new UTF8Encoding(false));
            // The delete comes before the move, so there is a brief moment when neither the old
            // nor the new file exists at path.
            if (File.Exists(path)) File.Delete(path);
            File.Move(tmpPath, path);
        }

        // Verbatim headers win when present; otherwise a floor line is
        // synthesised from the current floor size.
        private static List<string> HeaderLines(WorldContainer world)
        {
            // A null or empty header list both fall through to the synthesised floor line.
            if (world.SourceHeaderLines != null && world.SourceHeaderLines.Count > 0)
                return new List<string>(world.SourceHeaderLines);

            return new List<string> { DeriveFloorLine(world) };
        }

        private static string DeriveFloorLine(WorldContainer world)
        {
            // The default size of 2 by 2 units, written as "floor 2000 2000", is used when there
            // is no floor or it has neither a renderer nor a collider.
            Vector3 size = new Vector3(2, 0, 2);
            GameObject floor = world.floor;
            if (floor != null)
            {
                if (floor.TryGetComponent(out Renderer renderer)) size = renderer.bounds.size;
                else if (floor.TryGetComponent(out Collider collider)) size = collider.bounds.size;
            }

            // Units become whole millimetres, e.g. 2.5 becomes 2500. Bounds are axis-aligned, so a
            // rotated floor reports its enclosing box.
            int sizeX = Mathf.RoundToInt(size.x * 1000f);
            int sizeZ = Mathf.RoundToInt(size.z * 1000f);
            return $"floor {sizeX} {sizeZ}";
        }

        // Writes the wall's two end points in millimetres, followed by its
        // thickness, height and colour when a colour is set.
        private static string WallLine(Wall wall)
        {
            Transform transform = wall.transform;
            Vector3 localScale = transform.localScale;

            // The wall's length is its local x scale; the end points lie half that length either
            // side of its centre, along its right vector.
            Vector3 half = transform.right * (localScale.x * 0.5f);
            Vector3 pA = transform.position + half;
            Vector3 pB = transform.position - half;

            int x1 = Mathf.RoundToInt(pA.x * 1000f);
            int z1 = Mathf.RoundToInt(pA.z * 1000f);
            int x2 = Mathf.RoundToInt(pB.x * 1000f);
            int z2 = Mathf.RoundToInt(pB.z * 1000f);

            if (!wall.Color.HasValue)
            {
                return $"{x1} {z1} {x2} {z2}";
            }

            Color color = wall.Color.Value;
            // Thickness comes from the z scale and height from the y scale, both in millimetres.
            // They are written only together with a colour.
            int thickness = Mathf.RoundToInt(localScale.z * 1000f);
            int height = Mathf.RoundToInt(localScale.y * 1000f);
            // Colour channels are written as 0 to 255; for example, r = 0.5 becomes 128.
            return $"{x1} {z1} {x2} {z2} {thickness} {height} " +
                   $"{Mathf.RoundToInt(color.r * 255)} {Mathf.RoundToInt(color.g * 255)} {Mathf.RoundToInt(color.b * 255)}";
        }
    }
}
