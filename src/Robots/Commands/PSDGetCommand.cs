using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Reads a distance sensor, in metres. The sensor is named by the number the robot file gives it.
    /// </summary>
    public class PSDGetCommand : BaseRobotCommand
    {
        private readonly IProximity proximity;
        private readonly int id;

        public override string Name => "PSDGet";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("psd", id) };

        public event Action<float> OnResult;

        public PSDGetCommand(IProximity proximity, int id)
        {
            this.proximity = proximity;
            this.id = id;
        }

        public override void Execute()
        {
            base.Execute();
            OnResult?.Invoke(proximity.GetDistance(id));
            Complete(true);
        }
    }
}
