/*
 * Changes one camera's resolution. The constructor captures the camera interface, the camera
 * number and the size in pixels, and Execute passes them to ICamera.SetCameraResolution and then
 * calls Complete(true) in the same call.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    public class CamRobotSetCommand : BaseRobotCommand
    {
        private readonly ICamera camera;
        private readonly int index, width, height;

        public override string Name => "CAMSet";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("camera", index), Parameter("width (px)", width), Parameter("height (px)", height)
        };

        public CamRobotSetCommand(ICamera camera, int index, int width, int height)
        {
            this.camera = camera;
            this.index = index;
            this.width = width;
            this.height = height;
        }

        public override void Execute()
        {
            base.Execute();
            // ICamera ignores an unknown camera number, so a bad index still completes with true.
            camera.SetCameraResolution(index, width, height);
            Complete(true);
        }
    }
}
