/*
 * Fetches one camera's frame as RGB bytes in a single synchronous step. Execute hands the bytes to
 * OnResult, then completes with success whatever the camera returned.
 */
using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Reads one camera's last frame as RGB bytes.
    /// </summary>
    public class CamRobotGetCommand : BaseRobotCommand
    {
        private readonly ICamera camera;
        private readonly int index;

        public override string Name => "CAMGet";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("camera", index) };

        public event Action<byte[]> OnResult;

        public CamRobotGetCommand(ICamera camera, int index)
        {
            this.camera = camera;
            this.index = index;
        }

        public override void Execute()
        {
            base.Execute();
            // The bytes go out before Complete, so completion listeners run after the data has
            // been delivered.
            OnResult?.Invoke(camera.GetCameraBytes(index));
            Complete(true);
        }
    }
}
