using UnityEngine;
using EyeSim.Interactions.Commands;
using UnityEngine.UI;


namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that redoes the next command on the CommandManager redo stack.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class RedoButton : MonoBehaviour
    {
        private Button button;

        void Start()
        {
            button = GetComponent<Button>();
            // Sets the initial state before any command event arrives.
            button.interactable = CommandManager.CanRedo;

            // Dispatch, redo and undo can all change whether the redo stack is empty, so each one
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
        /// Redoes the next command on the CommandManager redo stack and updates the button's interactbility.
        /// </summary>
        public void Redo()
        {
            CommandManager.Redo();
            // Redoing the last entry empties the stack, which disables the button.
            button.interactable = CommandManager.CanRedo;
        }

        /// <summary>
        /// Updates the interactbility of the button. If there is a command on the redo stack, the button is interactable.
        /// </summary>
        private void UpdateValid()
        {
            button.interactable = CommandManager.CanRedo;
        }
    }
}
