using UnityEngine;
using EyeSim.Interactions.Commands;
using UnityEngine.UI;


namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that undoes the last command on the CommandManager undo stack.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class UndoButton : MonoBehaviour
    {
        private Button button;

        void Start()
        {
            button = GetComponent<Button>();
            // Sets the initial state before any command event arrives.
            button.interactable = CommandManager.CanUndo;

            // Dispatch, redo and undo can all change whether the undo stack is empty, so each one
            // refreshes the button.
            CommandManager.OnDispatch += UpdateValid;
            CommandManager.OnRedo += UpdateValid;
            CommandManager.OnUndo += UpdateValid;
        }

        /// <summary>
        /// CommandManager is static and outlives the button, so the handlers are removed with it.
        /// </summary>
        void OnDestroy()
        {
            CommandManager.OnDispatch -= UpdateValid;
            CommandManager.OnRedo -= UpdateValid;
            CommandManager.OnUndo -= UpdateValid;
        }

        /// <summary>
        /// Undoes the last command on the CommandManager undo stack and updates the button's interactbility.
        /// </summary>
        public void Undo()
        {
            CommandManager.Undo();
            // Undoing the last entry empties the stack, which disables the button.
            button.interactable = CommandManager.CanUndo;
        }

        /// <summary>
        /// Updates the interactbility of the button. If there is a command on the undo stack, the button is interactable.
        /// </summary>
        private void UpdateValid()
        {
            button.interactable = CommandManager.CanUndo;
        }
    }
}
