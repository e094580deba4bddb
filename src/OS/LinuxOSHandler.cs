using System;
using System.Diagnostics;
using System.IO;
using EyeSim.Logging;

namespace EyeSim.OS
{
    /// <summary>
    /// Runs robot programs as native processes and opens the desktop's terminal.
    /// </summary>
    public class LinuxOSHandler : UnixOSHandler
    {
        /// <summary>
        /// Tried in order when no terminal is set: the system's default terminal first, then
        /// common desktop terminals.
        /// </summary>
        private static readonly string[] Terminals =
            { "x-terminal-emulator", "gnome-terminal", "konsole", "xfce4-terminal", "xterm" };

        public override void OpenTerminal()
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
