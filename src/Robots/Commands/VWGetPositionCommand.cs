/*
 * Reads the drive's pose, with x and y in mm and phi in degrees counter-clockwise, and passes it
 * to OnResult subscribers before completing. With no subscribers, the reading is dropped.
 */
using System;

namespace EyeSim.Robots.Commands
{
    public class VWGetPositionCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;

        public override string Name => "VWGetPosition";

        public event Action<Pose2D> OnResult;

        public VWGetPositionCommand(IVWDrive drive)
        {
            this.drive = drive;
        }

        public override void Execute()
        {
            base.Execute();
            OnResult?.Invoke(drive.VWGetPosition());
            Complete(true);
        }
    }
}
