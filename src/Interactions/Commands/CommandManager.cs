using System;
using System.Collections.Generic;

namespace EyeSim.Interactions.Commands
{
    /// <summary>
    /// Runs scene edits and keeps their undo and redo history.
    /// </summary>
    public static class CommandManager
    {
        private static readonly Stack<ICommand> undoStack = new Stack<ICommand>();
        private static readonly Stack<ICommand> redoStack = new Stack<ICommand>();

        public static event Action OnDispatch;
        public static event Action OnUndo;
        public static event Action OnRedo;

        /// <summary>
        /// A command that cannot be undone stays on top of the history and blocks undoing past it.
        /// </summary>
        public static bool CanUndo => undoStack.Count > 0 && undoStack.Peek().CanUndo;
        public static bool CanRedo => redoStack.Count > 0;

        public static void Dispatch(ICommand command)
        {
            command.Execute();
            // A new command ends the undone branch, so its commands leave the history.
            while (redoStack.Count > 0) redoStack.Pop().Dropout();
            undoStack.Push(command);
            OnDispatch?.Invoke();
        }

        public static void Undo()
        {
            if (!CanUndo) return;
            ICommand command = undoStack.Pop();
            command.Undo();
            redoStack.Push(command);
            OnUndo?.Invoke();
        }

        public static void Redo()
        {
            if (!CanRedo) return;
            ICommand command = redoStack.Pop();
            command.Redo();
            undoStack.Push(command);
            OnRedo?.Invoke();
        }
    }
}
