/*
 * Reads what is left of the drive's current move (metres for a straight or curve, radians for a
 * turn, 0 when none runs) and passes it to the callback before completing.
 */
using System;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Answers with what is left of the drive's current move.
    /// </summary>
    public class VWRemainCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly Action<float> onResult;

        public override string Name => "VWRemain";

        public VWRemainCommand(IVWDrive drive, Action<float> onResult)
        {
            this.drive = drive;
            this.onResult = onResult;
        }

        public override void Execute()
        {
            base.Execute();
            // The callback gets the value before Complete(true), so the answer arrives before the
            // command counts as done.
            onResult(drive.VWRemain());
            Complete(true);
        }
    }
}
