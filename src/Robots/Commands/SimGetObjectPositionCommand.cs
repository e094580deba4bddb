/*
 * Looks up an inanimate object by id through ObjectManager and reports its pose through OnResult.
 * When no object has that id, it raises OnFailed and completes with false instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Gets the pose of the object with the given id; OnFailed when there is none.
    /// </summary>
    public class SimGetObjectPositionCommand : SimCommand
    {
        private readonly int id;

        public override string Name => "SIMGetObject";
        public override IEnumerable<KeyValuePair<string, object>> Parameters => new[] { Parameter("id", id) };

        public event Action<Pose> OnResult;
        public event Action OnFailed;

        public SimGetObjectPositionCommand(Robot robot, int id) : base(robot)
        {
            this.id = id;
        }

        public override void Execute()
        {
            base.Execute();
            InanimateObject target = ObjectManager.Instance.GetInanimateObjectById(id);
            if (target == null)
            {
                // Each event fires before Complete, so subscribers receive the pose or the failure
                // before completion is reported.
                OnFailed?.Invoke();
                Complete(false);
                return;
            }

            OnResult?.Invoke(target.pose);
            Complete(true);
        }
    }
}
