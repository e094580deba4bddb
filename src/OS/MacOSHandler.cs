using System;
using System.Diagnostics;
using EyeSim.Logging;

namespace EyeSim.OS
{
    /// <summary>
    /// Runs robot programs as native processes and opens Terminal (or the configured terminal
    /// application) through `open`.
    /// </summary>
    public class MacOSHandler : UnixOSHandler
    {
        public override void OpenTerminal()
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
