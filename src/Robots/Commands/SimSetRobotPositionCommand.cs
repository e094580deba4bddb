/*
 * Moves a robot, found by id through ObjectManager, to the pose given at construction. A missing
 * id completes with false and then throws RobotExecutionException, which Robot.Update swallows.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Moves the robot with the given id to a pose; refused when there is no such robot.
    /// </summary>
    public class SimSetRobotPositionCommand : SimCommand
    {
        private readonly int id;
        private readonly Pose pose;

        public override string Name => "SIMSetRobot";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("id", id), Parameter("position (mm)", pose.position), Parameter("rotation (deg)", pose.rotation)
        };

        public SimSetRobotPositionCommand(Robot robot, int id, Pose pose) : base(robot)
        {
            this.id = id;
            this.pose = pose;
        }

        public override void Execute()
        {
            base.Execute();
            // The lookup covers every robot by id, so a program may move its own robot or another
            // one.
            Robot target = ObjectManager.Instance.GetRobotById(id);
            if (target == null)
            {
                // The completion is reported before the throw ends Execute.
                Complete(false);
                throw new RobotExecutionException($"No robot with id {id}");
            }

            target.SetPositionAndRotation(pose);
            Complete(true);
        }
    }
}
