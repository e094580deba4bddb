/*
 * Turns a text drawing of a maze into a WorldContainer that holds a floor and walls, and records
 * lettered cells as spawn points. LoadMaze reads the lines, drops trailing blank lines and takes
 * an optional final cell-size line in millimetres. It then reads the first line as the top border
 * and every later line as a content row, where even columns hold vertical walls and odd columns
 * hold cell floors with underscores. Each wall segment goes through AddWall, which instantiates
 * the world manager's wall prefab. SpawnPoints is replaced by a new list each time LoadMaze gets
 * past its checks.
 */
using System.Collections.Generic;
using System.IO;
using EyeSim.Logging;
using EyeSim.Utils;
using EyeSim.World;
using UnityEngine;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim.Import
{
    public class MazeImporter
    {
        private const float DefaultCellSizeMm = 360f; // EyeSim's standard maze cell size

        private readonly string path;

        // Lettered positions (uppercase = goal) found while importing, so an external
        // system can place robots at them. Populated by LoadMaze; empty until it runs.
        public List<MazeSpawnPoint> SpawnPoints { get; private set; }

        public MazeImporter(string path)
        {
            this.path = path;
        }

        public WorldContainer LoadMaze()
        {
            // A missing file throws FileNotFoundException here, before any parsing.
            string[] lines = File.ReadAllLines(path);

            // Drop trailing blank lines so the maze dimensions are correct.
            int last = lines.Length - 1;
            while (last > 0 && string.IsNullOrWhiteSpace(lines[last])) last--;
            // The trim loop stops at index 0, so an all-blank file keeps a single line and then
            // fails the length check below. For example, ["+_+", "| |", "", ""] trims to its first
            // two lines.
            if (last < lines.Length - 1)
                System.Array.Resize(ref lines, last + 1);

            // Needs the top border plus at least one more line. A file with only a border and a
            // size line passes this check but is rejected by the rows check further down.
            if (lines.Length < 2)
            {
                Logger.Error($"[{path}]: Maze file is empty or too short.");
                throw new WorldImportFailedException("Maze file is empty or too short.");
            }

            // The final line overrides the cell size (in millimetres) when present.
            float cellSize = DefaultCellSizeMm;
            string[] mazeLines;
            string lastLine = lines[lines.Length - 1].Trim();
            // A last line that parses as a positive number sets the cell size and is removed, so
            // "500" gives 0.5-unit cells. Zero, negative or non-numeric text stays in the grid as
            // maze content.
            if (Parse.TryFloat(lastLine, out float parsed) && parsed > 0f)
            {
                cellSize = parsed;
                mazeLines = new string[lines.Length - 1];
                System.Array.Copy(lines, 0, mazeLines, 0, mazeLines.Length);
            }
            else
            {
                mazeLines = lines;
            }

            float size = cellSize * 0.001f; // mm -> Unity metres
            // Every line after the top border is one content row.
            int rows = mazeLines.Length - 1;
            if (rows < 1)
            {
                Logger.Error($"[{path}]: Maze has no content rows.");
                throw new WorldImportFailedException("Maze has no content rows.");
            }
            int cols = 0;
            for (int r = 1; r < mazeLines.Length; r++)
                if (mazeLines[r].Length > cols) cols = mazeLines[r].Length;
            // Wall and cell characters alternate, so the widest content row, of length 2n+1, holds
            // n cells. For example, "|_|_|" has length 5 and gives 2 cells; the top line is not
            // measured.
            int cells = (cols - 1) / 2;
            if (cells < 1)
            {
                Logger.Error($"[{path}]: Maze has no cells.");
                throw new WorldImportFailedException("Maze has no cells.");
            }
            float width = cells * size;
            float height = rows * size;
            WorldContainer container = new WorldContainer();
            SpawnPoints = new List<MazeSpawnPoint>();

            // Floor (Y = 0).
            GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Plane);
            // Unity's Plane primitive is 10 units across at scale 1, hence the 0.1 factor.
            // Centring it at half the width and height makes it cover x from 0 to width and z from
            // 0 to height.
            floor.transform.localScale = new Vector3(width * 0.1f, 1f, height * 0.1f);
            floor.transform.position = new Vector3(width / 2f, 0f, height / 2f);
            Material floorMat = new Material(WorldManager.Instance.GridMaterial);
            floorMat.SetFloat("_CellsX", cells);
            floorMat.SetFloat("_CellsY", rows);
            floor.GetComponent<Renderer>().material = floorMat;
            container.SetFloor(floor);

            // Top border.
            string topLine = mazeLines[0];
            // Underscores at odd columns of the top line become walls at z = rows*size, the far
            // edge of the grid. Characters past the last cell end the scan.
            for (int c = 1; c < topLine.Length; c += 2)
            {
                if (topLine[c] == '_')
                {
                    int i = (c - 1) / 2;
                    if (i >= cells) break;
                    float z0 = rows * size;
                    float x0 = i * size, x1 = (i + 1) * size;
                    AddWall(container, new Vector3(x0, 0f, z0), new Vector3(x1, 0f, z0));
                }
            }

            // Interior rows.
            for (int r = 1; r < mazeLines.Length; r++)
            {
                string line = mazeLines[r];
                int gridRow = r - 1;                 // 0 = top content row of the file
                int j = rows - 1 - gridRow;          // 0 = bottom row (file is drawn top-down)

                for (int col = 0; col < line.Length; col++)
                {
                    char cell = line[col];

                    // Letters are checked before column parity, so a letter never produces a '|'
                    // or '_' wall from its own column.
                    if (char.IsLetter(cell))
                    {
                        // A spawn point (lowercase) or goal (uppercase), centred on the cell.
                        float cx = (col / 2f) * size;
                        float cz = (j + 0.5f) * size;
                        SpawnPoints.Add(new MazeSpawnPoint
                        {
                            Label = cell,
                            Position = new Vector3(cx, 0f, cz)
                        });

                        if (char.IsUpper(cell))
                        {
                            // Uppercase also marks a wall along the cell's bottom edge.
                            float z0 = j * size;
                            AddWall(container, new Vector3(cx - size / 2f, 0f, z0), new Vector3(cx + size / 2f, 0f, z0));
                        }
                        continue;
                    }

                    // Even columns are the boundaries between cells: col/2 gives the boundary
                    // index, where 0 is the left edge and cells is the right edge.
                    if (col % 2 == 0)
                    {
                        // Vertical boundary while traveling along a row.
                        if (cell == '|')
                        {
                            int i = col / 2;
                            // An index equal to cells is the right outer wall; anything past it
                            // stops processing of the rest of the line.
                            if (i > cells) break;
                            float x0 = i * size;
                            float z0 = j * size;
                            float z1 = (j + 1) * size;
                            AddWall(container, new Vector3(x0, 0f, z0), new Vector3(x0, 0f, z1));
                        }
                    }
                    else
                    {
                        // Horizontal boundary between two rows.
                        int i = (col - 1) / 2;
                        // An underscore lies on the bottom edge of row j. In the last content row
                        // j is 0, so its underscores form the bottom border at z = 0.
                        if (i >= cells) break;
                        if (cell == '_')
                        {
                            float z0 = j * size;
                            float x0cell = i * size, x1cell = (i + 1) * size;
                            AddWall(container, new Vector3(x0cell, 0f, z0), new Vector3(x1cell, 0f, z0));
                        }
                    }
                }
            }

            return container;
        }

        private void AddWall(WorldContainer container, Vector3 start, Vector3 end)
        {
            // Segments shorter than 1e-3 are dropped instead of being instantiated.
            if (Vector3.Distance(start, end) < 1e-3f) return;

            Wall wall = Object.Instantiate(WorldManager.Instance.WallPrefab);
            wall.SetStartPoint(start);
            wall.SetEndPoint(end);
            container.AddWall(wall);
        }
    }
}
