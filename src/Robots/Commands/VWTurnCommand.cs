using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Starts turning on the spot by an angle in radians (counter-clockwise positive) at a speed in
    /// rad/s.
    /// </summary>
    public class VWTurnCommand : BaseRobotCommand
    {
        private readonly IVWDrive drive;
        private readonly float angle, speed;

        public override string Name => "VWTurn";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("angle (rad)", angle), Parameter("speed (rad/s)", speed)
        };

        public VWTurnCommand(IVWDrive drive, float angle, float speed)
        {
            this.drive = drive;
            this.angle = angle;
            this.speed = speed;
        }

        public override void Execute()
        {
            base.Execute();
            drive.VWTurn(angle, speed);
            Complete(true);
        }
    }
}
