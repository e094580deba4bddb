/*
 * Holds the motor interface and the motor number for commands on a single motor. Subclasses use
 * both in Execute and can extend the one-entry Parameters list.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Base for commands on one motor (numbered from 0).
    /// </summary>
    public abstract class MotorCommand : BaseRobotCommand
    {
        protected readonly IMotor motor;
        protected readonly int motorIndex;

        /// <summary>
        /// MotorDriveCommand appends to this list, so the motor number is listed first there.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("motor", motorIndex) };

        protected MotorCommand(IMotor motor, int motorIndex)
        {
            this.motor = motor;
            this.motorIndex = motorIndex;
        }
    }
}
