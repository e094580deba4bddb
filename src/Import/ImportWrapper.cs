using EyeSim.Logging;
using EyeSim.Robots;
using EyeSim.Sim;
using EyeSim.Utils;
using EyeSim.World;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EyeSim.Import
{
    /// <summary>
    /// Single entry point for every file load; tracks nested imports so errors of files loaded
    /// inside another are gathered into one report on the outermost file.
    /// </summary>
    public static class ImportWrapper
    {
        /// <summary>
        /// Raised after a .sim finishes, even when parts of it failed without throwing.
        /// </summary>
        public static event Action OnSimLoaded;
        public static event Action<WorldContainer> OnWorldLoaded;
        public static event Action<InanimateObject> OnInanimateObjectLoaded;
        public static event Action<Robot> OnRobotLoaded;

        // Path of the currently loaded .sim file, or null when a world 
        // (.wld/.maz) has been loaded directly instead.
        public static string CurrentSimPath { get; private set; }

        private static void ImportSimFromFile(string path)
        {
            // Set before loading so any world the sim loads while nested keeps it.
            CurrentSimPath = path;
            new SimImporter(path).LoadSimulation();

            // Not every section of a .sim file ends up in a listener, so broadcast 
            // the fact that a .sim file loaded rather than guessing which parts did.
            OnSimLoaded?.Invoke();
        }

        // Resolve StreamingAssets/default.sim to an absolute path, or return false when 
        // it doesn't exist.
        public static bool TryGetDefaultSimPath(out string path)
        {
            // Exists is checked at call time, so the result can change between this call and the
            // load.
            path = Path.Combine(Application.streamingAssetsPath, "default.sim");
            return File.Exists(path);
        }

        public static void ForgetCurrentSim()
        {
            CurrentSimPath = null;
        }

        // Re-import the last-loaded .sim.
        public static bool ReloadCurrentSim()
        {
            if (string.IsNullOrEmpty(CurrentSimPath))
                return false;

            // Goes through ImportSim, so pause is reset and any failure is shown to the user.
            ImportSim(CurrentSimPath, silent: false);
            return true;
        }

        private static void ImportWorldFromFile(string path)
        {
            // A .sim passed as a world is sent to the sim loader so it records the sim path and
            // raises the sim event.
            if (path.EndsWith(".sim"))
            {
                ImportSimFromFile(path);
                return;
            }

            // Depth one means this world was opened directly, so the old sim path no longer
            // describes the scene; at deeper levels a sim is loading this world and its path must
            // stay.
            if (importDepth <= 1)
                CurrentSimPath = null;

            // The scene is cleared before parsing, so a world that then fails to load leaves an
            // empty scene.
            ObjectManager.Instance.ClearScene();

            WorldContainer world;
            if (path.EndsWith(".maz"))
            {
                MazeImporter importer = new MazeImporter(path);
                world = importer.LoadMaze();
            }
            else
            {
                WorldImporter importer = new WorldImporter(path);
                world = importer.LoadWorld();
            }

            // The environment and the world event are only reached once loading did not throw.
            WorldManager.Instance.SetEnvironment(world);

            OnWorldLoaded?.Invoke(world);
        }

        private static void ImportInanimateObjectFromFile(string path)
        {
            InanimateObjectImporter importer = new InanimateObjectImporter(path);
            InanimateObject obj = importer.LoadObject(path);

            // A null result is turned into an ImportFailedException so the user sees an import
            // failure and not a generic error.
            if (obj == null)
                throw new ImportFailedException($"Importer returned no object for {path}");

            OnInanimateObjectLoaded?.Invoke(obj);
        }

        private static void ImportRobotFromFile(string path, bool hidePrefab)
        {
            Robot robot = RobotImporter.Import(path);

            if (robot == null)
                throw new ImportFailedException($"Importer returned no robot for {path}");

            // Kept inactive so it can be used as a template without appearing in the scene.
            if (hidePrefab)
                robot.gameObject.SetActive(false);

            OnRobotLoaded?.Invoke(robot);
        }

        // import: the specific File handler to use for this filetype.
        private static void Import(Action<string> import, string path, string typeName, bool silent = false)
        {
            // Only the outermost call resets the nesting state; nested calls add to what the
            // outermost one reports.
            bool topLevel = importDepth == 0;
            if (topLevel)
            {
                nestedFailures.Clear();
                errorsOwnedByNested = 0;
            }
            importDepth++;

            // Upper-cases the first letter for messages, e.g. "sim" gives "Sim"; an empty type
            // name throws here.
            string typeLabel = char.ToUpper(typeName[0]) + typeName.Substring(1);
            string openedFileName = Path.GetFileNameWithoutExtension(path);
            string failureTitle = null;
            string failureMessage = null;

            ErrorDisplay.StartCaptureLog();
            // Both counts are taken before the load so only the errors logged during this file and
            // its children are measured.
            int errorsBefore = ErrorDisplay.CapturedErrorCount;
            int ownedSnapshot = errorsOwnedByNested;
            try
            {
                import(path);
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file gets a short message with the full path instead of the exception
                // text.
                failureTitle = "file not found";
                failureMessage = "Unable to locate file:\n" + path;
            }
            catch (ImportFailedException ex)
            {
                failureTitle = "import failed";
                failureMessage = "Failed to process " + typeName + " '" + openedFileName + "'.\n\n" + ex.Message;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged with their stack trace, which the import
                // exceptions are not.
                Debug.LogException(ex);
                failureTitle = "see details";
                failureMessage = "Failed to process " + typeName + " '" + openedFileName + "':\n\n" + ex.Message;
            }
            finally
            {
                // Keep captured logs non-critical through this import subtree. Otherwise, 
                // one import can end up with multiple modal Import/Error windows.
                ErrorDisplay.StopCapture();
                // The depth is restored even on failure, so later imports still see the right
                // nesting level.
                importDepth--;
            }

            int errorsCausedHere = ErrorDisplay.CapturedErrorCount - errorsBefore;
            // Subtract errors already attributed to a deeper failure, so a bad inner 
            // file doesn't look like the outer file failed too.
            int unreported = errorsCausedHere - (errorsOwnedByNested - ownedSnapshot);

            // An outer file that loads without throwing but whose child file silently 
            // failed is just as much a failure; mark the path so it shows up in the 
            // ancestor summary.
            if (failureTitle == null && unreported > 0)
            {
                failureTitle = "see details";
                failureMessage = typeLabel + " '" + openedFileName + "' did not load correctly.";
            }

            if (!topLevel)
            {
                // Fold this file's errors into the tally its ancestor checks, marking 
                // the path on its own failure.
                errorsOwnedByNested += unreported;
                if (failureTitle != null)
                    nestedFailures.Add(openedFileName);
                return;
            }

            // A silent load still clears and counts errors as usual; it only skips the final
            // message.
            if (silent)
                return;

            // The top-level file may load even when a nested file failed, so don't imply 
            // the opened file failed.
            if (nestedFailures.Count > 0)
            {
                // Names are file names without extension, joined in the order the failures
                // happened; duplicates are kept.
                string nested = string.Join(", ", nestedFailures);
                string message = failureMessage != null
                    ? failureMessage + "\n\nAlso failed to load: " + nested
                    : typeLabel + " '" + openedFileName + "' loaded, but these files failed: " + nested;
                ErrorDisplay.RaiseError(message, displayLog: true);
                return;
            }

            if (failureMessage != null)
                ErrorDisplay.RaiseError(failureMessage, displayLog: true);
            else
                Singleton<Notifier>.Instance.Success(typeLabel + " successfully loaded: " + openedFileName);
        }

        /// <summary>
        /// Static and unsynchronised, so imports are expected to run one at a time on one thread.
        /// </summary>
        private static int importDepth;           // nesting depth of Import calls
        private static int errorsOwnedByNested; // errors attributed to a deeper failure
        private static readonly List<string> nestedFailures = new List<string>();

        // Call from a nested non-Import load (e.g. an inanimate object or robot a world/sim 
        // file spawns) that fails, so the ancestor import's failure summary names it. A 
        // silent no-op when nothing is being imported, i.e. when loaded directly.
        public static void ReportNestedFailure(string path)
        {
            // Adds the name only; errors are not counted, so it does not change the outer file's
            // unreported total.
            if (importDepth > 0)
                nestedFailures.Add(Path.GetFileNameWithoutExtension(path));
        }

        // silent: still load, but raise no error window or success notification — for an 
        // automatic load (the startup default sim). Manual opens keep silent false.
        public static void ImportSim(string path, bool silent = false)
        {
            // Pause is reset before loading, so a sim that fails still leaves the simulation
            // running.
            SimulationPause.ResetToRunning();

            Import(ImportSimFromFile, path, "sim", silent);
        }
        public static void ImportWorld(string path)
        {
            Import(ImportWorldFromFile, path, "world");
        }

        public static void ImportInanimateObject(string path)
        {
            Import(ImportInanimateObjectFromFile, path, "object");
        }

        public static void ImportRobot(string path, bool hidePrefab = false)
        {
            Import(p => ImportRobotFromFile(p, hidePrefab), path, "robot");
        }
    }
}
