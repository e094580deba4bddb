using System;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Thrown by Execute when a robot refuses a command; Robot.Update swallows it and goes on.
    /// </summary>
    public class RobotExecutionException : Exception
    {
        public RobotExecutionException(string message) : base(message) { }
    }
}
