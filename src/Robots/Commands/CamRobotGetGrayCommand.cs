/*
 * Fetches one camera's frame as grey bytes; the whole command runs inside Execute. It always
 * reports success, and the index is passed on unchecked.
 */
using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Reads one camera's last frame as grey bytes.
    /// </summary>
    public class CamRobotGetGrayCommand : BaseRobotCommand
    {
        private readonly ICamera camera;
        private readonly int index;

        public override string Name => "CAMGetGray";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("camera", index) };

        public event Action<byte[]> OnResult;

        public CamRobotGetGrayCommand(ICamera camera, int index)
        {
            this.camera = camera;
            this.index = index;
        }

        public override void Execute()
        {
            base.Execute();
            // OnResult fires first, so anyone waiting on OnCompleted can rely on already having
            // the grey bytes.
            OnResult?.Invoke(camera.GetCameraGrayBytes(index));
            Complete(true);
        }
    }
}
