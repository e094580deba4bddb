/*
 * Moves one servo to a position value and completes with true right after the call. The value runs
 * from 0 to 255 across the servo's range, which ServoSetRangeCommand sets.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    public class ServoSetPositionCommand : BaseRobotCommand
    {
        private readonly IServo servo;
        private readonly int index, value;

        public override string Name => "SERVOSet";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("servo", index), Parameter("position", value)
        };

        public ServoSetPositionCommand(IServo servo, int index, int value)
        {
            this.servo = servo;
            this.index = index;
            this.value = value;
        }

        public override void Execute()
        {
            base.Execute();
            // IServo ignores an unknown servo number, so this still completes with true. A value
            // of 128, for example, sits near the middle of the range.
            servo.SetServoPosition(index, value);
            Complete(true);
        }
    }
}
