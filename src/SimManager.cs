/*
 * Asks for one file with the "sim" extension, starting in the configured simulation folder, and
 * imports it. Cancelling returns no paths, so nothing is imported.
 */
using EyeSim.Import;
using EyeSim.Utils;
using SFB;
using UnityEngine;

namespace EyeSim
{
    public class SimManager : Singleton<SimManager>
    {
        public void LoadSimFromFile()
        {
            string[] paths = StandaloneFileBrowser.OpenFilePanel("Select a sim file", Settings.StartDirectoryFor(Settings.DirectoryKind.Simulation), "sim", false);
            string path = paths.Length > 0 ? paths[0] : "";
            if (!string.IsNullOrEmpty(path)) ImportWrapper.ImportSim(path);
        }
    }
}
