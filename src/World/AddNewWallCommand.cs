/*
 * Undoable command for adding a wall. Undo hides it, Redo shows it again, and Dropout deletes it
 * through WorldManager only if it was left undone.
 */
using EyeSim.Interactions.Commands;
using UnityEngine;

namespace EyeSim.World
{
    public class AddNewWallCommand : ICommand
    {
        public readonly Wall wall;

        private bool undone;

        public AddNewWallCommand(Wall wall) => this.wall = wall;

        public string Name => "Add Wall";
        public bool CanUndo => true;

        public void Execute()
        {
            undone = false;
            WorldManager.Instance.AddWall(wall);
        }
        public void Undo()
        {
            undone = true;
            wall.gameObject.SetActive(false);
        }
        public void Redo()
        {
            undone = false;
            wall.gameObject.SetActive(true);
        }

        public void Dropout()
        {
            if (undone) WorldManager.Instance.DeleteWall(wall);
        }
    }
}
