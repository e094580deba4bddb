namespace EyeSim.UI
{
    /// <summary>Toolbar window: not resizable.</summary>
    public class ToolbarWindow : Window
    {
        /// <summary>
        /// Overrides the base window to forbid resizing.
        /// </summary>
        public override bool Resizable => false;
    }
}
