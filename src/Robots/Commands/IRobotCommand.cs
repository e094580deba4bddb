using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// A command queued on a robot and run by Robot.Update. OnCompleted fires once, when its result is
    /// known, which may be frames after Execute.
    /// </summary>
    public interface IRobotCommand
    {
        string Name { get; }
        /// <summary>
        /// Each parameter's name and value, as the inspector lists them.
        /// </summary>
        IEnumerable<KeyValuePair<string, object>> Parameters { get; }
        event Action<bool> OnCompleted;
        void Execute();
    }
}
