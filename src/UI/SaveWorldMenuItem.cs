/*
 * Saves the loaded environment to a .wld file picked in a native save dialog, then reports the
 * outcome through the Notifier. The path is trimmed, given a .wld extension if missing and made
 * absolute before WorldExporter writes it. An exception there is logged and shown instead of the
 * success message.
 */
using System;
using System.IO;
using UnityEngine;
using SFB;
using EyeSim.Export;
using EyeSim.Logging;
using EyeSim.Utils;
using EyeSim.World;

namespace EyeSim.UI
{
    public class SaveWorldMenuItem : MonoBehaviour
    {
        public void SaveWorld()
        {
            // A missing WorldManager and a manager with no environment are treated alike.
            WorldContainer world = WorldManager.Instance != null ? WorldManager.Instance.Environment : null;
            if (world == null)
            {
                Singleton<Notifier>.Instance.Error("Save World: no environment is loaded");
                return;
            }

            string path = StandaloneFileBrowser.SaveFilePanel("Save world", Settings.StartDirectoryFor(Settings.DirectoryKind.World), "world", new[]
            {
                new ExtensionFilter("World Files", "wld")
            });
            // An empty result, as from a cancelled dialog, ends the method without any message.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Ignore a blank name and make sure the file ends in .wld.
            path = path.Trim();
            if (path.Length == 0)
            {
                return;
            }
            // "maze" becomes "maze.wld", while "maze.WLD" is kept unchanged because the comparison
            // ignores case.
            if (!Path.GetExtension(path).Equals(".wld", StringComparison.OrdinalIgnoreCase))
            {
                path += ".wld";
            }

            try
            {
                // Inside the try, so an invalid path from GetFullPath is reported like a failed
                // write.
                path = Path.GetFullPath(path);
                WorldExporter.Save(world, path);
            }
            catch (Exception e)
            {
                EyeSim.Logging.Logger.Error("Save World failed: " + e.Message);
                Singleton<Notifier>.Instance.Error("Could not save world: " + e.Message);
                return;
            }

            // .wld has no shape format, so flag shapes that will not survive.
            if (world.shapes.Count > 0)
            {
                Singleton<Notifier>.Instance.Success("World saved: " + Path.GetFileName(path) + " (shapes are not saved — .wld has no shape format)");
            }
            else
            {
                Singleton<Notifier>.Instance.Success("World saved: " + Path.GetFileName(path));
            }
        }
    }
}
