/*
 * Reads the drive's current speed, linear in m/s and angular in deg/s with clockwise positive, and
 * passes it to OnResult subscribers before completing. With no subscribers, the reading is
 * dropped.
 */
using System;

namespace EyeSim.Robots.Commands
{
    public class VWGetSpeedCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;

        public override string Name => "VWGetSpeed";

        public event Action<Speed2D> OnResult;

        public VWGetSpeedCommand(IVWDrive drive)
        {
            this.drive = drive;
        }

        public override void Execute()
        {
            base.Execute();
            OnResult?.Invoke(drive.VWGetSpeed());
            Complete(true);
        }
    }
}
