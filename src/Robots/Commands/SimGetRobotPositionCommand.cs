/*
 * Looks up a robot by id through ObjectManager and reports its pose through OnResult. When no
 * robot has that id, it raises OnFailed and completes with false instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Gets the pose of the robot with the given id; OnFailed when there is none.
    /// </summary>
    public class SimGetRobotPositionCommand : SimCommand
    {
        private readonly int id;

        public override string Name => "SIMGetRobot";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("id", id) };

        public event Action<Pose> OnResult;
        public event Action OnFailed;

        public SimGetRobotPositionCommand(Robot robot, int id) : base(robot)
        {
            this.id = id;
        }

        public override void Execute()
        {
            base.Execute();
            Robot target = ObjectManager.Instance.GetRobotById(id);
            if (target == null)
            {
                OnFailed?.Invoke();
                Complete(false);
                return;
            }

            // The pose is read when the queue reaches this command, not when the command was
            // created.
            OnResult?.Invoke(target.pose);
            Complete(true);
        }
    }
}
