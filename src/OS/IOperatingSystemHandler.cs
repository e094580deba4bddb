using System.Diagnostics;

namespace EyeSim.OS
{
    /// <summary>
    /// What the simulator asks of the platform: starting robot programs and opening a terminal.
    /// </summary>
    public interface IOperatingSystemHandler
    {
        /// <summary>
        /// Starts the program at path; null when it could not be started.
        /// </summary>
        Process LaunchProgram(string path);

        void OpenTerminal();
    }
}
