/*
 * Reads a simulation description and builds a scene from it. It first chooses a world: an explicit
 * world or maze file, else the world named by a default.sim in StreamingAssets, else a flat floor.
 * It then imports robot and object prefabs, creates and positions an instance for each placement
 * line, and registers and activates the new instances. LoadSimulation drives these calls in a
 * fixed order, and SetWorld must run before PlaceObjects because it fills the maze spawn list that
 * label placements read. Robots are collected with their program paths, and those programs are
 * launched only after speed scales, sensor visualisation and trails have been applied.
 */
using EyeSim.Import;
using EyeSim.Logging;
using EyeSim.Robots;
using EyeSim.Utils;
using EyeSim.World;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using PathResolver = EyeSim.Import.PathResolver;
using Convert = EyeSim.Utils.Convert;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim.Sim
{
    /// <summary>
    /// Importer for .sim descriptions, built for one file path; the world step and the placement
    /// step share state through the spawn-point field.
    /// </summary>
    public class SimImporter : Importer
    {
        /// <summary>
        /// Spawn points of the loaded maze, set only when the chosen world (explicit or from
        /// default.sim) is a .maz file; while null, label placements fall back to the origin.
        /// </summary>
        private List<MazeSpawnPoint> mazeSpawnPoints;

        /// <summary>
        /// Passes the sim format configuration so the inherited parser recognises the keywords read
        /// below.
        /// </summary>
        public SimImporter(string path) : base(path, FileFormatConfig.SimConfig) { }


        /// <summary>
        /// Loads the simulation description from the given path.
        /// The simulation description consists out of several lines which contain the type of information to proceed with and its data.
        /// </summary>
        /// <exception cref="SimImportFailedException">Thrown when the simulation description fails to import.</exception>
        public void LoadSimulation()
        {
            // The previous scene is cleared before anything new is built, even if the import later
            // fails.
            ObjectManager.Instance.ClearScene();

            // These lists collect every instance made by PlaceObjects, so they can be destroyed on
            // failure or registered and activated on success.
            List<Robot> addedRobots = new List<Robot>();
            List<InanimateObject> addedObjects = new List<InanimateObject>();
            // Pairs of robot and resolved program path; they are launched only at the end, after
            // activation and settings.
            List<(Robot Target, string ProgramPath)> addedPrograms = new List<(Robot, string)>();

            WorldContainer environment = null;

            try
            {
                // Order matters: the world step sets the maze spawn points PlaceObjects reads, and
                // prefabs must exist before placement lines can create instances of them by name.
                SetWorld(parser, out environment);
                LoadRobots(parser);
                LoadObjects(parser);
                PlaceObjects(parser, addedRobots, addedObjects, addedPrograms, environment);

                // The environment reaches the world manager only after every placement line has
                // been handled without an import failure.
                WorldManager.Instance.SetEnvironment(environment);

                ActivateObjects(addedRobots, addedObjects);
            }
            // On failure, destroy the added objects.
            catch (ImportFailedException)
            {
                // The environment can still be null when the failure happened inside SetWorld,
                // hence the null-conditional call.
                environment?.Destroy();
                addedRobots.ForEach(UnityEngine.Object.Destroy);
                addedObjects.ForEach(UnityEngine.Object.Destroy);

                // Rethrows after cleanup so the caller still sees the original import failure.
                throw;
            }

            // Settings run outside the try, on robots that are already registered and active.
            ApplySettings(parser, addedRobots);

            if (addedPrograms.Count > 0)
            {
                // Skipped when no placement line named a program or when every named program
                // failed to resolve.
                ApplicationManager.Instance.LaunchProgramsSequentially(addedPrograms);
            }
        }

        /// <summary>
        /// Loads the surrounding file with the given path.
        /// This can be either a maze file or a world file.
        /// </summary>
        /// <param name="parser">The parser to parse the file.</param>
        /// <param name="world">The loaded world.</param>
        /// <exception cref="SimImportFailedException">Thrown when it can't load the given world.</exception>
        public void SetWorld(FileParser parser, out WorldContainer world)
        {
            // Values[0] is the keyword, so the world path is Values[1], resolved relative to the
            // sim file.
            if (parser.TryGetArguments("world", out Arguments args))
            {
                string worldPath = PathResolver.Resolve(args.Values[1], parser.path);
                if (worldPath == null)
                {
                    world = null;
                    // RaiseError logs and throws SimImportFailedException, so a missing world file
                    // aborts the whole load.
                    RaiseError($"World file not found: {args.Values[1]}", parser.path, args.LineNumber);
                    return;
                }

                // The EndsWith check is case-sensitive, so only a lowercase ".maz" ending takes
                // the maze branch.
                if (worldPath.EndsWith(".maz"))
                {
                    MazeImporter mazeImporter = new MazeImporter(worldPath);
                    world = mazeImporter.LoadMaze();
                    // Only the maze branch sets the spawn points; the world branch leaves the
                    // field as it was.
                    mazeSpawnPoints = mazeImporter.SpawnPoints;
                }
                else
                {
                    WorldImporter worldImporter = new WorldImporter(worldPath);
                    world = worldImporter.LoadWorld();
                }
            }
            else if (TryLoadDefaultSimWorld(parser.path, out world))
            {
                Logger.Info($"[{parser.path}]: No world specified, using default.sim's world.");
            }
            else
            {
                // Last resort when there is no world line and no usable default.sim: a flat world
                // created with the value 1000f.
                world = WorldContainer.CreateFlatWorld(1000f);

                Logger.Warn($"[{parser.path}]: No world specified, using default flat floor.");
            }
        }

        /// <summary>
        /// Tries to load the world from the default.sim file in StreamingAssets.
        /// Returns false if default.sim doesn't exist, is the same file being imported
        /// (to avoid infinite recursion), or fails to load.
        /// </summary>
        private bool TryLoadDefaultSimWorld(string requestingPath, out WorldContainer world)
        {
            // The out value is null on every false return, including the early ones.
            world = null;

            string defaultSimPath = System.IO.Path.Combine(Application.streamingAssetsPath, "default.sim");
            if (!System.IO.File.Exists(defaultSimPath))
            {
                return false;
            }

            // Compares absolute paths so that importing default.sim itself does not use its own
            // world through this fallback; a null or empty requesting path skips the comparison.
            if (!string.IsNullOrEmpty(requestingPath) &&
                System.IO.Path.GetFullPath(requestingPath) == System.IO.Path.GetFullPath(defaultSimPath))
            {
                return false;
            }

            try
            {
                // A separate parser for default.sim; only its world line is read, and its robots,
                // objects and settings are ignored.
                var defaultParser = new FileParser(defaultSimPath, FileFormatConfig.SimConfig);
                defaultParser.ParseFile();

                // Requires the keyword plus at least one value before Values[1] is read.
                if (!defaultParser.TryGetArguments("world", out Arguments args) || args.Length < 2)
                {
                    return false;
                }

                string worldPath = PathResolver.Resolve(args.Values[1], defaultParser.path);
                if (worldPath == null)
                {
                    return false;
                }

                // Same selection as SetWorld, so a maze world named in default.sim also replaces
                // mazeSpawnPoints.
                if (worldPath.EndsWith(".maz"))
                {
                    var mazeImporter = new MazeImporter(worldPath);
                    world = mazeImporter.LoadMaze();
                    mazeSpawnPoints = mazeImporter.SpawnPoints;
                }
                else
                {
                    var worldImporter = new WorldImporter(worldPath);
                    world = worldImporter.LoadWorld();
                }

                // A null world counts as failure, letting SetWorld fall back to the flat floor.
                return world != null;
            }
            catch (Exception e)
            {
                // Any exception, including a failed import of the referenced world, is turned into
                // a warning and a false result instead of aborting the load.
                Logger.Warn("Could not use default.sim's world: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the robot prefabs for the simulation description.
        /// </summary>
        /// <exception cref="SimImportFailedException">Thrown when a robot file fails to load.</exception>
        public void LoadRobots(FileParser parser)
        {
            // Robot lines may repeat; each one only imports a prefab, and no instance is placed
            // here.
            if (parser.TryGetListArguments("robot", out List<Arguments> robots))
            {
                foreach (Arguments line in robots)
                {
                    string resolved = PathResolver.Resolve(line.Values[1], parser.path);
                    if (resolved == null)
                    {
                        // A missing robot file does not throw: it is logged and reported as a
                        // nested failure, and the remaining lines still load.
                        Logger.Error($"[{parser.path}]: Robot file not found: {line.Values[1]}");

                        ImportWrapper.ReportNestedFailure(line.Values[1]);

                        continue;
                    }

                    ImportWrapper.ImportRobot(resolved, false);
                }
            }
        }

        /// <summary>
        /// Loads the object prefabs for the simulation description.
        /// </summary>
        /// <exception cref="SimImportFailedException">Thrown when an object file fails to load.</exception>
        public void LoadObjects(FileParser parser)
        {
            // Same pattern as LoadRobots, for inanimate object prefabs; a missing file is logged
            // and reported, not thrown.
            if (parser.TryGetListArguments("object", out List<Arguments> objects))
            {
                foreach (Arguments line in objects)
                {
                    string resolved = PathResolver.Resolve(line.Values[1], parser.path);
                    if (resolved == null)
                    {
                        Logger.Error($"[{parser.path}]: Object file not found: {line.Values[1]}");

                        ImportWrapper.ReportNestedFailure(line.Values[1]);

                        continue;
                    }

                    ImportWrapper.ImportInanimateObject(resolved);
                }
            }
        }

        /// <summary>
        /// Places robots and inanimate objects on the scene, according to the given parser.
        /// </summary>
        /// <exception cref="SimImportFailedException">Thrown when one of the arguments is missing or if parsing to a type fails.</exception>
        public void PlaceObjects(FileParser parser, List<Robot> addedRobots, List<InanimateObject> addedObjects, List<(Robot Target, string ProgramPath)> programs, WorldContainer world)
        {
            // Terrain is looked up once; if the world or its floor is absent, or the floor has no
            // Terrain component, zero height is added.
            var terrain = world != null && world.floor != null ? world.floor.GetComponent<Terrain>() : null;

            // Each unlisted line is one placement: its keyword names a loaded prefab, unless its
            // first value is a .robi file.
            foreach (Arguments line in parser.UnlistedArguments)
            {
                PlaceableObject placed;
                // Stays null for inanimate objects, so a program path on such a line is ignored.
                Robot attachedProgramTarget = null;

                // Custom robot file: "<file.robi> x y z rx ry yaw [program]"; x and y are in mm.
                if (line.Values.Length >= 2 && line.Values[1].EndsWith(".robi", StringComparison.OrdinalIgnoreCase))
                {
                    string robiFullPath = PathResolver.Resolve(line.Values[1], parser.path);
                    if (robiFullPath == null)
                    {
                        RaiseError($"Robot file not found: {line.Values[1]}", parser.path, line.LineNumber);
                        return;
                    }

                    // The .robi file is imported directly here, so this form needs no preceding
                    // robot line.
                    Robot imported = RobotImporter.Import(robiFullPath);
                    if (imported == null)
                    {
                        RaiseError($"Unable to import robot from: {line.Values[1]}", parser.path, line.LineNumber);
                        return;
                    }

                    string fileStem = System.IO.Path.GetFileNameWithoutExtension(robiFullPath);
                    // Example: if prefabs "rover" and "rover (1)" exist, a second rover.robi is
                    // named "rover (2)", keeping the name lookup used next unambiguous.
                    imported.name = DeduplicateName(fileStem);
                    imported.gameObject.name = imported.name;
                    // The imported robot is registered as a prefab and then instantiated by name,
                    // so the placed robot is a new instance, not the imported object.
                    ObjectManager.Instance.AddRobotToPrefabList(imported);

                    if (!ObjectManager.Instance.TryCreateRobotByName(imported.name, out Robot robot))
                    {
                        RaiseError($"Unable to instantiate robot from: {line.Values[1]}", parser.path, line.LineNumber);
                        return;
                    }
                    placed = robot;
                    attachedProgramTarget = robot;
                    // Added before the pose is parsed, so if a malformed pose throws below,
                    // LoadSimulation still destroys this instance.
                    addedRobots.Add(robot);

                    string programPath = null;
                    // Needs eight values: keyword, file, x, y, z, rx, ry, yaw. Only x and y (z
                    // forced to "0") and yaw at index 7 are used, and index 8 is the optional
                    // program. For example, values [kw, a.robi, 500, 200, 0, 0, 0, 90, p] give
                    // x=500, y=200, yaw 90 and program p.
                    if (line.Values.Length >= 8 &&
                        Parse.TryVector3(line.Values[2], line.Values[3], "0", out Vector3 posMm) &&
                        Parse.TryFloat(line.Values[7], out float yaw))
                    {
                        // No terrain height is added on this branch, unlike the keyword placements
                        // below.
                        robot.SetPositionAndRotation(
                            Convert.EyeSimToUnityPosition(posMm),
                            Convert.EyeSimYawToUnityOrientation(yaw));
                        if (line.Values.Length >= 9) programPath = line.Values[8];
                    }
                    else
                    {
                        // Throws, so programPath is never used after a malformed pose.
                        RaiseError("Expected: " + line.Keyword + " <file.robi> x y z rx ry yaw [program]", parser.path, line.LineNumber);
                    }

                    if (programPath != null)
                    {
                        string resolvedProg = PathResolver.Resolve(programPath, parser.path);
                        if (resolvedProg != null)
                        {
                            programs.Add((robot, resolvedProg));
                        }
                        else
                        {
                            Logger.Error($"[{parser.path}:{line.LineNumber}]: Program not found: {programPath}");
                            ImportWrapper.ReportNestedFailure(programPath);
                        }
                    }

                    // The .robi line is now fully handled; the shared pose and program code below
                    // is only for keyword placements.
                    continue;
                }

                // Non-robi placement: keyword resolves to a pre-loaded robot prefab or inanimate object.
                if (ObjectManager.Instance.TryCreateRobotByName(line.Keyword, out Robot preloadedRobot))
                {
                    placed = preloadedRobot;
                    attachedProgramTarget = preloadedRobot;
                    addedRobots.Add(preloadedRobot);
                }
                else if (ObjectManager.Instance.TryCreateInanimateObjectByName(line.Keyword, out InanimateObject addedObject))
                {
                    placed = addedObject;
                    addedObjects.Add(addedObject);
                }
                else
                {
                    // An unknown keyword only warns and is reported; nothing is placed for this
                    // line.
                    RaiseWarning($"Unable to place '{line.Keyword}': not found in loaded robots or objects. Did you forget a 'robot' line?", parser.path, line.LineNumber);

                    ImportWrapper.ReportNestedFailure(line.Keyword);

                    continue;
                }

                string attachedProgramPath = null;

                // Keyword pose format is "kw x y yaw [program]", with z forced to "0". For
                // example, "box 1000 500 45" places at x=1000, y=500 with yaw 45 and no program.
                if (line.Values.Length >= 4 &&
                    Parse.TryVector3(line.Values[1], line.Values[2], "0", out Vector3 position) &&
                    Parse.TryFloat(line.Values[3], out float rotation))
                {
                    Vector3 pos = Convert.EyeSimToUnityPosition(position);
                    // The sampled terrain height is added to the converted vertical coordinate so
                    // the object sits on the terrain at that point.
                    pos.y += TerrainHeightAt(terrain, pos);
                    placed.SetPositionAndRotation(pos, Convert.EyeSimYawToUnityOrientation(rotation));

                    if (line.Values.Length >= 5)
                        attachedProgramPath = line.Values[4];
                }
                else if (line.Values.Length >= 2 && line.Values[1].Length == 1 && char.IsLetter(line.Values[1][0]))
                {
                    // A single letter in place of coordinates names a maze spawn label;
                    // GetAllMazeSpawnPositions matches it ignoring case.
                    char mazeLabel = line.Values[1][0];

                    // Optional explicit rotation in line.Values[2]; otherwise each spawn gets a random yaw.
                    float mazeRotation = 0f;
                    bool hasExplicitRotation = false;
                    int  programValueIndex = 2;

                    // Trace: values [kw, A, 90, prog] give yaw 90 for every spawn and take the
                    // program from index 3. Values [kw, A, prog] fail the float parse, so each
                    // spawn gets its own random yaw and index 2 holds the program.
                    if (line.Values.Length >= 3 &&
                        Parse.TryFloat(line.Values[2], out float explicitRot))
                    {
                        mazeRotation = explicitRot;
                        hasExplicitRotation = true;
                        programValueIndex = 3;
                    }

                    // Called once per spawn, so without an explicit rotation each instance draws a
                    // fresh random yaw between -180 and 180.
                    Quaternion NextOrientation() =>
                        Convert.EyeSimYawToUnityOrientation(
                            hasExplicitRotation ? mazeRotation : UnityEngine.Random.Range(-180f, 180f));

                    // The returned list is never empty, because the helper adds the origin when
                    // the label is absent, so index 0 is safe.
                    List<Vector3> spawnPositions = GetAllMazeSpawnPositions(mazeLabel, parser.path, line.LineNumber);

                    Vector3 first = spawnPositions[0];
                    first.y += TerrainHeightAt(terrain, first);
                    // The instance already created takes the first spawn; each further spawn with
                    // the same label needs a new instance.
                    placed.SetPositionAndRotation(first, NextOrientation());

                    for (int si = 1; si < spawnPositions.Count; si++)
                    {
                        // Extra instances are always created as robots from the keyword; for an
                        // inanimate keyword this lookup fails, and each extra spawn only logs a
                        // warning.
                        if (!ObjectManager.Instance.TryCreateRobotByName(line.Keyword, out Robot extra))
                        {
                            RaiseWarning($"Unable to create extra instance of '{line.Keyword}' for spawn index {si}.", parser.path, line.LineNumber);
                            continue;
                        }

                        Vector3 pos = spawnPositions[si];
                        pos.y += TerrainHeightAt(terrain, pos);
                        extra.SetPositionAndRotation(pos, NextOrientation());
                        addedRobots.Add(extra);

                        // Extra instances queue their programs here, before the loop ends, so the
                        // first instance's program, added further down, comes after them in the
                        // list.
                        if (line.Values.Length > programValueIndex)
                        {
                            string extraProgramPath = PathResolver.Resolve(line.Values[programValueIndex], parser.path);
                            if (extraProgramPath != null)
                            {
                                programs.Add((extra, extraProgramPath));
                            }
                            else
                            {
                                Logger.Error($"[{parser.path}:{line.LineNumber}]: Program not found: {line.Values[programValueIndex]}");
                                ImportWrapper.ReportNestedFailure(line.Values[programValueIndex]);
                            }
                        }
                    }

                    // Only consume the value as a program path when it wasn't used as a rotation.
                    if (line.Values.Length > programValueIndex)
                        attachedProgramPath = line.Values[programValueIndex];
                }
                else
                {
                    // Throws and ends the load; the instance already added to the lists is then
                    // destroyed by LoadSimulation's catch.
                    RaiseError("Expected numerical position or maze spawn label for object placement.", parser.path, line.LineNumber);
                }

                // Programs attach only to robots; a path that does not resolve is logged and
                // reported without aborting the load.
                if (attachedProgramPath != null && attachedProgramTarget != null)
                {
                    string resolvedProgram = PathResolver.Resolve(attachedProgramPath, parser.path);
                    if (resolvedProgram != null)
                    {
                        programs.Add((attachedProgramTarget, resolvedProgram));
                    }
                    else
                    {
                        Logger.Error($"[{parser.path}:{line.LineNumber}]: Program not found: {attachedProgramPath}");
                        ImportWrapper.ReportNestedFailure(attachedProgramPath);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a revolute_speed_scale or prismatic_speed_scale line. A missing line is
        /// scale 1; a valid positive number is a multiplier; anything else warns and falls
        /// back to 1 — the run still proceeds.
        /// </summary>
        private float ReadSpeedScale(FileParser parser, string keyword)
        {
            // Example: "revolute_speed_scale 2" returns 2, while "0", "-1" or a non-number warns
            // and returns 1.
            if (!parser.TryGetArguments(keyword, out Arguments args)) return 1f;

            if (args.Values.Length > 1 &&
                Parse.TryFloat(args.Values[1], out float scale) && scale > 0f)
            {
                return scale;
            }

            RaiseWarning(keyword + " expects a positive number.", parser.path, args.LineNumber);
            return 1f;
        }

        /// <summary>
        /// Applies the parsed sim settings. Speed scales are read from their own lines,
        /// outside the settings block.
        /// </summary>
        private void ApplySettings(FileParser parser, List<Robot> robots)
        {
            // One revolute value is assigned to two static targets; both statics keep the value
            // until the next load sets them again.
            RevoluteComponent.SpeedScale = UR5Drive.RevoluteSpeedScale = ReadSpeedScale(parser, "revolute_speed_scale");
            PrismaticComponent.SpeedScale = ReadSpeedScale(parser, "prismatic_speed_scale");

            // Without a settings line, visualisation and trails stay off, but the speed scales
            // above have already been applied.
            if (!parser.TryGetListArguments("settings", out List<Arguments> settings)) return;

            // Options are compared case-insensitively; "VIS" and "TRACE" are recognised.
            foreach (Arguments setting in settings)
            {
                // Index 0 is the keyword and every later value is an option, so "settings vis
                // trace" enables both; unknown options fall through the switch silently.
                for (int i = 1; i < setting.Values.Length; i++)
                {
                    string option = setting.Values[i].ToUpper();

                    switch (option)
                    {
                        case "VIS":
                            // Only robots created by this load are affected, including extra maze
                            // instances.
                            foreach (Robot robot in robots)
                            {
                                foreach (var psd in robot.GetComponentsInChildren<PSDComponent>())
                                {
                                    psd.EnableVisualize();
                                }

                                foreach (var lidar in robot.GetComponentsInChildren<LidarController>())
                                {
                                    lidar.EnableVisualize();
                                }
                            }

                            break;

                        case "TRACE":
                            foreach (Robot robot in robots)
                            {
                                robot.EnableTrail();
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns <paramref name="stem"/> if no robot prefab already carries that name,
        /// otherwise appends the smallest unused " (n)" suffix (n = 1, 2, ...).
        /// </summary>
        private static string DeduplicateName(string stem)
        {
            // Compares against the game-object names of existing prefabs, ignoring case and
            // skipping null entries.
            var existing = ObjectManager.Instance.RobotPrefabs;
            bool Taken(string name) => existing.Any(r => r != null && string.Equals(r.gameObject.name, name, StringComparison.OrdinalIgnoreCase));

            if (!Taken(stem)) return stem;

            int n = 1;
            string candidate;
            // n increments after each use, so the first suffix tried is " (1)".
            do { candidate = $"{stem} ({n++})"; } while (Taken(candidate));
            return candidate;
        }

        /// <summary>
        /// Adds the terrain's own y position because SampleHeight is measured relative to the
        /// terrain; with no terrain the offset is zero.
        /// </summary>
        private static float TerrainHeightAt(Terrain terrain, Vector3 unityPosition)
        {
            if (terrain == null) return 0f;

            return terrain.SampleHeight(unityPosition) + terrain.transform.position.y;
        }

        /// <summary>
        /// Returns every Unity position matching the given maze spawn label.
        /// Falls back to a single (0, 0, 0) if none is found and logs a warning.
        /// </summary>
        private List<Vector3> GetAllMazeSpawnPositions(char label, string filePath, int line)
        {
            // Collects every matching spawn point in list order; comparing upper-case forms makes
            // "a" and "A" match.
            var result = new List<Vector3>();
            char upper = char.ToUpper(label);

            if (mazeSpawnPoints != null)
            {
                foreach (var sp in mazeSpawnPoints)
                {
                    if (char.ToUpper(sp.Label) == upper)
                    {
                        result.Add(sp.Position);
                    }
                }
            }

            // Falls back to a single origin entry, so callers can always use index 0.
            if (result.Count == 0)
            {
                RaiseWarning($"Maze spawn label '{label}' not found in maze file. Placing at origin.", filePath, line);
                result.Add(Vector3.zero);
            }

            return result;
        }

        /// <summary>
        /// Adds all robots and objects to the object manager and set them active.
        /// </summary>
        public void ActivateObjects(List<Robot> addedRobots, List<InanimateObject> addedObjects)
        {
            // Objects are registered before robots, and every instance becomes active only here,
            // after placement has finished.
            foreach (InanimateObject addedObject in addedObjects)
            {
                ObjectManager.Instance.AddInanimateObject(addedObject);
                addedObject.gameObject.SetActive(true);
            }

            foreach (Robot addedRobot in addedRobots)
            {
                ObjectManager.Instance.AddRobot(addedRobot);

                addedRobot.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Formats the message as "[path]: message"; warnings never throw, so the load continues.
        /// </summary>
        private static void RaiseWarning(string message, string path)
        {
            Logger.Warn($"[{path}]: {message}");
        }

        private static void RaiseWarning(string message, string path, int line)
        {
            // Appends the line number as "path:line", for example "[scene.sim:12]: message".
            RaiseWarning(message, $"{path}:{line}");
        }

        private static void RaiseError(string message, string path)
        {
            Logger.Error($"[{path}]: {message}");

            // Always throws after logging, so code after a RaiseError call does not run.
            throw new SimImportFailedException(message);
        }

        private static void RaiseError(string message, string path, int line)
        {
            RaiseError(message, $"{path}:{line}");
        }
    }
}
