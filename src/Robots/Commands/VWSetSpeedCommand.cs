/*
 * Packs the linear and angular speeds into a Speed2D at construction. Execute hands that Speed2D
 * to the drive and completes at once.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Sets the drive's speed: linear m/s, angular deg/s clockwise positive.
    /// </summary>
    public class VWSetSpeedCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly Speed2D speed;

        public override string Name => "VWSetSpeed";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("linear (m/s)", speed.linear), Parameter("angular (deg/s)", speed.angular)
        };

        public VWSetSpeedCommand(IVWDrive drive, float linear, float angular)
        {
            this.drive = drive;
            speed = new Speed2D(linear, angular);
        }

        public override void Execute()
        {
            base.Execute();
            // The speed holds until it is changed. For example, 0.2 and 90 drive forward at 0.2
            // m/s while turning clockwise at 90 degrees a second, a full circle every four
            // seconds.
            drive.VWSetSpeed(speed);
            Complete(true);
        }
    }
}
