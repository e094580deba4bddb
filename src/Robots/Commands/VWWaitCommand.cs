using System;
using System.Collections;
using UnityEngine;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Answers once the drive's current move has finished. Robot.Update goes on with the next
    /// command meanwhile, so the wait runs as a coroutine on the drive.
    /// </summary>
    public class VWWaitCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly Action onDone;

        public override string Name => "VWWait";

        public VWWaitCommand(IVWDrive drive, Action onDone)
        {
            this.drive = drive;
            this.onDone = onDone;
        }

        public override void Execute()
        {
            base.Execute();
            if (drive.VWDone())
            {
                Finish();
                return;
            }

            ((MonoBehaviour)drive).StartCoroutine(WaitForDrive());
        }

        private IEnumerator WaitForDrive()
        {
            yield return new WaitUntil(drive.VWDone);
            Finish();
        }

        private void Finish()
        {
            onDone();
            Complete(true);
        }
    }
}
