/*
 * Stops the camera at the given index from rendering through the ICamera interface. It returns no
 * data and completes with success at once, within Execute, whether or not the index names a
 * camera.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    public class CamRobotReleaseCommand : BaseRobotCommand
    {
        private readonly ICamera camera;
        private readonly int index;

        public override string Name => "CAMRelease";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("camera", index) };

        public CamRobotReleaseCommand(ICamera camera, int index)
        {
            this.camera = camera;
            this.index = index;
        }

        public override void Execute()
        {
            base.Execute();
            camera.ReleaseCamera(index);
            Complete(true);
        }
    }
}
