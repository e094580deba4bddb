/*
 * Moves an inanimate object, found by id through ObjectManager, to the pose given at construction.
 * A missing id completes with false and then throws RobotExecutionException, which Robot.Update
 * swallows.
 */
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Moves the object with the given id to a pose; refused when there is no such object.
    /// </summary>
    public class SimSetObjectPositionCommand : SimCommand
    {
        private readonly int id;
        private readonly Pose pose;

        public override string Name => "SIMSetObject";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[]
        {
            Parameter("id", id), Parameter("position (mm)", pose.position), Parameter("rotation (deg)", pose.rotation)
        };

        public SimSetObjectPositionCommand(Robot robot, int id, Pose pose) : base(robot)
        {
            this.id = id;
            this.pose = pose;
        }

        public override void Execute()
        {
            base.Execute();
            InanimateObject target = ObjectManager.Instance.GetInanimateObjectById(id);
            if (target == null)
            {
                // Complete(false) runs before the throw, so the failure is reported even though
                // the exception ends Execute.
                Complete(false);
                throw new RobotExecutionException($"No object with id {id}");
            }

            // The pose is applied as given, with the position in mm and the rotation in degrees,
            // as the Parameters labels state.
            target.SetPositionAndRotation(pose);
            Complete(true);
        }
    }
}
