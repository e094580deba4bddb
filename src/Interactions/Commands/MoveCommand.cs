using UnityEngine;

namespace EyeSim.Interactions.Commands
{
    /// <summary>
    /// Moves a transform from one pose to another; undo puts it back.
    /// </summary>
    public class MoveCommand : ICommand
    {
        private readonly Transform transform;
        private readonly Vector3 fromPosition, toPosition;
        private readonly Quaternion fromRotation, toRotation;
        /// <summary>
        /// True when the poses are relative to the transform's parent, false when they are world
        /// poses.
        /// </summary>
        private readonly bool local;

        public MoveCommand(Transform transform, Vector3 fromPosition, Vector3 toPosition, Quaternion fromRotation, Quaternion toRotation, bool local)
        {
            this.transform = transform;
            this.fromPosition = fromPosition;
            this.toPosition = toPosition;
            this.fromRotation = fromRotation;
            this.toRotation = toRotation;
            this.local = local;
        }

        public string Name => "Move";
        public bool CanUndo => true;

        // The interactions dispatch once the drag is over, so Execute finds the transform already
        // at the target pose.
        public void Execute() => Apply(toPosition, toRotation);
        public void Undo() => Apply(fromPosition, fromRotation);
        public void Redo() => Apply(toPosition, toRotation);

        public void Dropout()
        {
            // Nothing is held back by an undone move.
        }

        private void Apply(Vector3 position, Quaternion rotation)
        {
            if (local)
            {
                transform.localPosition = position;
                transform.localRotation = rotation;
            }
            else
            {
                transform.SetPositionAndRotation(position, rotation);
            }
        }
    }
}
