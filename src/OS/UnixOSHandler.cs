using System;
using System.Diagnostics;
using System.IO;

namespace EyeSim.OS
{
    /// <summary>
    /// Base for the platforms that run robot programs as native processes.
    /// </summary>
    public abstract class UnixOSHandler : IOperatingSystemHandler
    {
        /// <summary>
        /// A .py file runs through the configured interpreter (python3 when none is set), anything
        /// else as an executable; either way in the program's own folder.
        /// </summary>
        public Process LaunchProgram(string path)
        {
            string fullPath = Path.GetFullPath(path);
            var startInfo = new ProcessStartInfo
            {
                WorkingDirectory = Path.GetDirectoryName(fullPath),
                UseShellExecute = false
            };

            if (Path.GetExtension(fullPath).Equals(".py", StringComparison.OrdinalIgnoreCase))
            {
                startInfo.FileName = string.IsNullOrEmpty(Settings.PythonPath) ? "python3" : Settings.PythonPath;
                startInfo.Arguments = $"\"{fullPath}\"";
            }
            else
            {
                startInfo.FileName = fullPath;
            }

            try
            {
                return Process.Start(startInfo);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"[{GetType().Name}] Could not start '{fullPath}': {e.Message}");
                return null;
            }
        }

        public abstract void OpenTerminal();
    }
}
