namespace EyeSim.Interactions.Commands
{
    /// <summary>
    /// An undoable edit of the scene, run and recorded by the CommandManager.
    /// </summary>
    public interface ICommand
    {
        string Name { get; }
        bool CanUndo { get; }

        void Execute();
        void Undo();
        void Redo();

        /// <summary>
        /// Called when the command leaves the history for good, so it can release what an undo left
        /// behind.
        /// </summary>
        void Dropout();
    }
}
