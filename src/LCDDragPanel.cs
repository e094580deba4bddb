using UnityEngine;

/// <summary>
/// The title bar drag of a spawned LCD window, which is no EyeSim.UI.Window: it is told its window
/// and handle in code.
/// </summary>
public class LCDDragPanel : EyeSim.UI.DragPanel
{
    public void Setup(RectTransform window, RectTransform dragHandle)
    {
        target = window;
        handle = dragHandle;
    }
}
