/*
 * Drives the cursor for a draggable UI handle: pointer enter and exit, and drag begin and end,
 * each set one flag and then call SetCursor, which shows the serialized cursor while either flag
 * holds and the default otherwise. Subclasses supply OnDrag and OnPointerDown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ResizeHandle :
    MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    IPointerDownHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler {
    [SerializeField] protected EyeSim.UI.UIManager.Cursors cursor;

    protected bool isDragging;
    protected bool isOver;

    protected void SetCursor() {
        // Because either flag is enough, dragging past the handle's edge keeps this cursor until
        // the drag ends.
        if (isDragging || isOver) EyeSim.UI.UIManager.SetCursor(cursor);
        else EyeSim.UI.UIManager.SetCursor(EyeSim.UI.UIManager.Cursors.Default);
    }

    public virtual void OnPointerEnter(PointerEventData eventData) {
        isOver = true;
        SetCursor();
    }

    public virtual void OnPointerExit(PointerEventData eventData) {
        isOver = false;
        SetCursor();
    }

    public abstract void OnDrag(PointerEventData eventData);
    public void OnBeginDrag(PointerEventData eventData) {
        isDragging = true;
        SetCursor();
    }

    public virtual void OnEndDrag(PointerEventData eventData) {
        isDragging = false;
        SetCursor();
    }

    public abstract void OnPointerDown(PointerEventData eventData);
}
