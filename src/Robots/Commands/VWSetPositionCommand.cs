using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Sets the drive's own idea of where it is: x and y in mm, phi in degrees counter-clockwise.
    /// </summary>
    public class VWSetPositionCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly Pose2D pose;

        public override string Name => "VWSetPosition";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("x (mm)", pose.x), Parameter("y (mm)", pose.y), Parameter("phi (deg)", pose.phi)
        };

        public VWSetPositionCommand(IVWDrive drive, short x, short y, short phi)
        {
            this.drive = drive;
            pose = new Pose2D(x, y, phi);
        }

        public override void Execute()
        {
            base.Execute();
            drive.VWSetPosition(pose);
            Complete(true);
        }
    }
}
