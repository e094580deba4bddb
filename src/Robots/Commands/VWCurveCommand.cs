using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Starts driving an arc: its length in m, the heading change in radians (counter-clockwise
    /// positive) and the linear speed in m/s.
    /// </summary>
    public class VWCurveCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly float distance, angle, speed;

        public override string Name => "VWCurve";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("distance (m)", distance), Parameter("angle (rad)", angle), Parameter("speed (m/s)", speed)
        };

        public VWCurveCommand(IVWDrive drive, float distance, float angle, float speed)
        {
            this.drive = drive;
            this.distance = distance;
            this.angle = angle;
            this.speed = speed;
        }

        public override void Execute()
        {
            base.Execute();
            drive.VWCurve(distance, angle, speed);
            Complete(true);
        }
    }
}
