using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Bottom-right grip of an LCD window: dragging it resizes the window within its size bounds
/// while the window's top-left corner stays in place.
/// </summary>
public class LCDResizeHandle : ResizeHandle
{
    private RectTransform target;
    private Vector2 minSize;
    private Vector2 maxSize;

    private Vector2 startPointer;
    private Vector2 startSize;
    private Vector3 startPosition;

    public void Setup(RectTransform target, Vector2 minSize, Vector2 maxSize)
    {
        this.target = target;
        this.minSize = minSize;
        this.maxSize = maxSize;
        cursor = EyeSim.UI.UIManager.Cursors.ResizeDiagonal;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (target == null) return;
        TryGetPointer(eventData, out startPointer);
        startSize = target.rect.size;
        startPosition = target.localPosition;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (target == null || !TryGetPointer(eventData, out Vector2 pointer)) return;

        // Dragging right widens the window, dragging down makes it taller.
        Vector2 delta = pointer - startPointer;
        var size = new Vector2(
            Mathf.Clamp(startSize.x + delta.x, minSize.x, maxSize.x),
            Mathf.Clamp(startSize.y - delta.y, minSize.y, maxSize.y));

        target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // The pivot moves with the size change so that the top-left corner stays put.
        Vector2 growth = size - startSize;
        target.localPosition = startPosition + new Vector3(
            growth.x * target.pivot.x,
            -growth.y * (1f - target.pivot.y),
            0f);
    }

    /// <summary>
    /// The pointer in the local space of the window's container.
    /// </summary>
    private bool TryGetPointer(PointerEventData eventData, out Vector2 pointer)
    {
        return RectTransformUtility.ScreenPointToLocalPointInRectangle(
            (RectTransform)target.parent, eventData.position, eventData.pressEventCamera, out pointer);
    }
}
