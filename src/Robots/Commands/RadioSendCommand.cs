using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Puts a message in the radio queue of the robot with the target id, or, for id 0, of every other
    /// robot that has a radio. Refused when no robot has the target id or a radio.
    /// </summary>
    public class RadioSendCommand : BaseRobotCommand
    {
        private const int BroadcastId = 0;

        private readonly IRadio radio;
        private readonly Robot sender;
        private readonly int targetId;
        private readonly byte[] data;

        public override string Name => "RADIOSend";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("target", targetId), Parameter("bytes", data.Length)
        };

        public RadioSendCommand(IRadio radio, Robot sender, int targetId, byte[] data)
        {
            this.radio = radio;
            this.sender = sender;
            this.targetId = targetId;
            this.data = data;
        }

        public override void Execute()
        {
            base.Execute();
            var message = new RadioMessage(sender.id, data);

            if (targetId == BroadcastId)
            {
                foreach (Robot robot in ObjectManager.Instance.GetAllRobots())
                {
                    var other = robot.GetComponent<IRadio>();
                    if (other != null && other != radio)
                        other.Deliver(message);
                }
                Complete(true);
                return;
            }

            Robot targetRobot = ObjectManager.Instance.GetRobotById(targetId);
            var target = targetRobot != null ? targetRobot.GetComponent<IRadio>() : null;
            if (target == null)
            {
                Complete(false);
                throw new RobotExecutionException($"No robot with a radio has id {targetId}");
            }

            target.Deliver(message);
            Complete(true);
        }
    }
}
