using System;
using System.Diagnostics;
using System.IO;
using EyeSim.Logging;

namespace EyeSim.OS
{
    /// <summary>
    /// Runs robot programs as native processes and opens the desktop's terminal.
    /// </summary>
    public class LinuxOSHandler : IOperatingSystemHandler
    {
        /// <summary>
        /// Tried in order when no terminal is set: the system's default terminal first, then
        /// common desktop terminals.
        /// </summary>
        private static readonly string[] Terminals =
            { "x-terminal-emulator", "gnome-terminal", "konsole", "xfce4-terminal", "xterm" };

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
                UnityEngine.Debug.LogError($"[LinuxOSHandler] Could not start '{fullPath}': {e.Message}");
                return null;
            }
        }

        public void OpenTerminal()
        {
            string terminal = Settings.TerminalPath;
            if (string.IsNullOrEmpty(terminal))
                terminal = Array.Find(Terminals, IsOnPath);
            if (terminal == null)
            {
                ErrorDisplay.RaiseError("No terminal program was found. Set one in Settings, Interpreter.");
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(terminal) { UseShellExecute = false });
            }
            catch (Exception e)
            {
                ErrorDisplay.RaiseError($"Could not open the terminal '{terminal}': {e.Message}");
            }
        }

        private static bool IsOnPath(string program)
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            foreach (string folder in path.Split(Path.PathSeparator))
            {
                if (folder.Length > 0 && File.Exists(Path.Combine(folder, program))) return true;
            }
            return false;
        }
    }
}
