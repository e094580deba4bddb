/*
 * Asks the drive whether its current Straight, Turn or Curve has finished. It hands the answer to
 * the callback given at construction and then completes with true.
 */
using System;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Answers whether the drive's current move has finished.
    /// </summary>
    public class VWDoneCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly Action<bool> onResult;

        public override string Name => "VWDone";

        public VWDoneCommand(IVWDrive drive, Action<bool> onResult)
        {
            this.drive = drive;
            this.onResult = onResult;
        }

        public override void Execute()
        {
            base.Execute();
            // The callback is called without a null check, so the constructor needs a non-null
            // onResult.
            onResult(drive.VWDone());
            Complete(true);
        }
    }
}
