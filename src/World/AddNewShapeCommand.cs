/*
 * Undoable command for adding a shape. Undo and Redo only deactivate and reactivate it, and
 * Dropout deletes it through WorldManager only while it is in the undone state.
 */
using EyeSim.Interactions.Commands;
using EyeSim.Robots;
using UnityEngine;

namespace EyeSim.World
{
    public class AddNewShapeCommand : ICommand
    {
        public readonly Shape shape;

        private bool undone;

        public AddNewShapeCommand(Shape shape) => this.shape = shape;

        public string Name => "Add Shape";
        public bool CanUndo => true;

        public void Execute()
        {
            undone = false;
            WorldManager.Instance.AddShape(shape);
        }
        public void Undo()
        {
            undone = true;
            // Hiding rather than deleting keeps the shape so that Redo can bring it back.
            shape.gameObject.SetActive(false);
        }
        public void Redo()
        {
            undone = false;
            shape.gameObject.SetActive(true);
        }

        public void Dropout()
        {
            if (undone) WorldManager.Instance.DeleteShape(shape);
        }
    }
}
