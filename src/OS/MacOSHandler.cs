using System;
using System.Diagnostics;
using System.IO;
using EyeSim.Logging;

namespace EyeSim.OS
{
    /// <summary>
    /// Runs robot programs as native processes and opens Terminal (or the configured terminal
    /// application) through `open`.
    /// </summary>
    public class MacOSHandler : IOperatingSystemHandler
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
                UnityEngine.Debug.LogError($"[MacOSHandler] Could not start '{fullPath}': {e.Message}");
                return null;
            }
        }

        public void OpenTerminal()
        {
            string terminal = string.IsNullOrEmpty(Settings.TerminalPath) ? "Terminal" : Settings.TerminalPath;
            try
            {
                Process.Start(new ProcessStartInfo("open", $"-a \"{terminal}\"") { UseShellExecute = false });
            }
            catch (Exception e)
            {
                ErrorDisplay.RaiseError($"Could not open the terminal '{terminal}': {e.Message}");
            }
        }
    }
}
