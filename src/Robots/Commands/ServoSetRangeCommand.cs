/*
 * Sets the angles that one servo's 0 to 255 positions span. Execute hands the servo number and
 * both limits to IServo.SetServoRange and then completes with true.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    public class ServoSetRangeCommand : BaseRobotCommand
    {
        private readonly IServo servo;
        private readonly int index, min, max;

        public override string Name => "SERVORange";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("servo", index), Parameter("min", min), Parameter("max", max)
        };

        public ServoSetRangeCommand(IServo servo, int index, int min, int max)
        {
            this.servo = servo;
            this.index = index;
            this.min = min;
            this.max = max;
        }

        public override void Execute()
        {
            base.Execute();
            // The int min and max are widened to the float angles that IServo takes. SERVOSet
            // values are then spread across this span.
            servo.SetServoRange(index, min, max);
            Complete(true);
        }
    }
}
