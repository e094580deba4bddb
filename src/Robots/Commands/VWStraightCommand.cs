/*
 * Starts a straight move on the drive and completes at once, without waiting for the move to end.
 * VWDoneCommand or VWWaitCommand report when the move has finished.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Starts driving a distance in m (negative backwards) at a speed in m/s.
    /// </summary>
    public class VWStraightCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly float distance, speed;

        public override string Name => "VWStraight";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("distance (m)", distance), Parameter("speed (m/s)", speed)
        };

        public VWStraightCommand(IVWDrive drive, float distance, float speed)
        {
            this.drive = drive;
            this.distance = distance;
            this.speed = speed;
        }

        public override void Execute()
        {
            base.Execute();
            // Starting the move replaces any move or set speed before it. For example, -0.5 at 0.1
            // backs up half a metre at 0.1 m/s, which takes about five seconds.
            drive.VWStraight(distance, speed);
            Complete(true);
        }
    }
}
