/*
 * Drives one motor at a speed through IMotor.DriveMotor and completes at once. The speed is a
 * percentage of the motor's maximum, from -100 to 100.
 */
using System.Collections.Generic;
using System.Linq;

namespace EyeSim.Robots.Commands
{
    public class MotorDriveCommand : MotorCommand
    {
        private readonly int speed;

        public override string Name => "MOTORDrive";
        /// <summary>
        /// Append adds the speed after the motor entry from base.Parameters. For example, motor 1
        /// at 50 lists motor=1 and then speed (%)=50.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, object>> Parameters => base.Parameters.Append(Parameter("speed (%)", speed));

        public MotorDriveCommand(IMotor motor, int motorIndex, int speed) : base(motor, motorIndex)
        {
            this.speed = speed;
        }

        public override void Execute()
        {
            base.Execute();
            motor.DriveMotor(motorIndex, speed);
            Complete(true);
        }
    }
}
