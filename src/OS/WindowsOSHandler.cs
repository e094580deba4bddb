using System;
using System.Diagnostics;
using System.IO;
using EyeSim.Logging;

namespace EyeSim.OS
{
    /// <summary>
    /// Runs robot programs, which are built for Linux, inside the simulator's WSL distribution. It
    /// must be WSL version 1, whose programs reach 127.0.0.1 on the Windows host.
    /// </summary>
    public class WindowsOSHandler : IOperatingSystemHandler
    {
        private const string Distribution = "EyeSim";

        /// <summary>
        /// A .py file runs through the configured Windows interpreter when one is set, else through
        /// python3 in WSL; anything else runs as a Linux executable in WSL. Either way the program's
        /// own folder is the working directory.
        /// </summary>
        public Process LaunchProgram(string path)
        {
            string fullPath = Path.GetFullPath(path);
            string folder = Path.GetDirectoryName(fullPath);
            string fileName = Path.GetFileName(fullPath);
            bool python = Path.GetExtension(fullPath).Equals(".py", StringComparison.OrdinalIgnoreCase);

            var startInfo = new ProcessStartInfo { WorkingDirectory = folder, UseShellExecute = false };
            if (python && !string.IsNullOrEmpty(Settings.PythonPath))
            {
                startInfo.FileName = Settings.PythonPath;
                startInfo.Arguments = $"\"{fullPath}\"";
            }
            else
            {
                // wsl --cd takes the Windows folder as it is and maps it into the distribution.
                startInfo.FileName = "wsl.exe";
                startInfo.Arguments = $"-d {Distribution} --cd \"{folder}\" -- "
                                      + (python ? $"python3 \"{fileName}\"" : $"\"./{fileName}\"");
            }

            try
            {
                return Process.Start(startInfo);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"[WindowsOSHandler] Could not start '{fullPath}': {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Opens the configured terminal, else a shell of the WSL distribution in a console window
        /// of its own.
        /// </summary>
        public void OpenTerminal()
        {
            ProcessStartInfo startInfo = string.IsNullOrEmpty(Settings.TerminalPath)
                ? new ProcessStartInfo("wsl.exe", $"-d {Distribution}")
                : new ProcessStartInfo(Settings.TerminalPath);
            startInfo.UseShellExecute = true;

            try
            {
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                ErrorDisplay.RaiseError($"Could not open the terminal '{startInfo.FileName}': {e.Message}");
            }
        }
    }
}
