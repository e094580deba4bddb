using System.Collections.Generic;
using System.Linq;
using EyeSim.Utils;
using EyeSim.World;
using UnityEngine;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim.Import
{
    /// <summary>
    /// Builds a world from a .wld file: header lines such as "floor X Z" (millimetres), then one
    /// line per wall, "x1 z1 x2 z2 [thickness height [r g b]]" in millimetres with colour
    /// channels 0-255, as WorldExporter writes it.
    /// </summary>
    public class WorldImporter : Importer
    {
        // The exporter's floor when a world has none: 2 by 2 metres.
        private const float DefaultFloorSizeMm = 2000f;

        public WorldImporter(string path) : base(path, FileFormatConfig.WorldConfig)
        {
        }

        /// <exception cref="WorldImportFailedException">A floor or wall line is malformed.</exception>
        public WorldContainer LoadWorld()
        {
            // Lines starting with a number are walls; every other line is kept as a header line.
            List<Arguments> headerLines = parser.UnlistedArguments.Where(line => !Parse.TryFloat(line.Keyword, out _)).ToList();
            List<Arguments> wallLines = parser.UnlistedArguments.Where(line => Parse.TryFloat(line.Keyword, out _)).ToList();

            float width = DefaultFloorSizeMm, depth = DefaultFloorSizeMm;
            if (parser.TryGetArguments("floor", out Arguments floorLine))
            {
                headerLines.Add(floorLine);
                if (floorLine.Length < 3 || !Parse.TryFloat(floorLine.Values[1], out width) || !Parse.TryFloat(floorLine.Values[2], out depth))
                    RaiseError("Expected: floor <x mm> <z mm>", floorLine.LineNumber);
            }

            // Every wall line is read before anything is built, so a bad line leaves nothing behind.
            List<WallSpec> specs = wallLines.Select(ReadWall).ToList();

            WorldContainer container = new WorldContainer
            {
                SourceHeaderLines = headerLines.OrderBy(line => line.LineNumber).Select(line => string.Join(" ", line.Values)).ToList()
            };
            container.SetFloor(WorldContainer.CreateFloor(width / 1000f, depth / 1000f));

            foreach (WallSpec spec in specs)
            {
                Wall wall = Object.Instantiate(WorldManager.Instance.WallPrefab);
                if (spec.HasSize)
                    wall.transform.localScale = new Vector3(wall.transform.localScale.x, spec.Height, spec.Thickness);
                // The exporter writes the end point (position + right * half length) first, so the
                // first point is read as the end and a saved world loads back unchanged.
                wall.SetStartPoint(spec.Start);
                wall.SetEndPoint(spec.End);
                wall.Color = spec.Color;
                container.AddWall(wall);
            }

            return container;
        }

        private WallSpec ReadWall(Arguments line)
        {
            float[] values = new float[line.Length];
            bool parsed = line.Length == 4 || line.Length == 6 || line.Length == 9;
            for (int i = 0; parsed && i < line.Length; i++)
                parsed = Parse.TryFloat(line.Values[i], out values[i]);
            if (!parsed)
                RaiseError("Expected: x1 z1 x2 z2 [thickness height [r g b]]", line.LineNumber);

            return new WallSpec
            {
                End = new Vector3(values[0], 0f, values[1]) / 1000f,
                Start = new Vector3(values[2], 0f, values[3]) / 1000f,
                HasSize = line.Length >= 6,
                Thickness = line.Length >= 6 ? values[4] / 1000f : 0f,
                Height = line.Length >= 6 ? values[5] / 1000f : 0f,
                Color = line.Length == 9 ? new Color(values[6] / 255f, values[7] / 255f, values[8] / 255f) : (Color?)null
            };
        }

        private void RaiseError(string message, int line)
        {
            Logger.Error($"[{parser.path}:{line}]: {message}");
            throw new WorldImportFailedException(message);
        }

        private struct WallSpec
        {
            public Vector3 Start;
            public Vector3 End;
            public bool HasSize;
            public float Thickness;
            public float Height;
            public Color? Color;
        }
    }
}
