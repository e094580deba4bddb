using UnityEngine;
using UnityEngine.EventSystems;

namespace EyeSim.UI
{
    /// <summary>
    /// A title bar that moves its window when dragged. The window is brought to the front, and the
    /// bar is kept inside the window's container so it can always be grabbed again.
    /// </summary>
    public class DragPanel : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        [UnityEngine.Tooltip("Window moved by the drag. Left empty, the Window this panel belongs to.")]
        [SerializeField] protected RectTransform target;

        /// <summary>
        /// The part kept inside the container: this panel.
        /// </summary>
        protected RectTransform handle;

        private Vector2 grabOffset;

        protected virtual void Awake()
        {
            handle = (RectTransform)transform;
            if (target == null)
            {
                Window window = GetComponentInParent<Window>(true);
                if (window != null) target = (RectTransform)window.transform;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (target == null || !TryGetPointer(eventData, out Vector2 pointer)) return;
            target.SetAsLastSibling();
            grabOffset = (Vector2)target.localPosition - pointer;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (target == null || !TryGetPointer(eventData, out Vector2 pointer)) return;
            Vector2 position = pointer + grabOffset;
            target.localPosition = new Vector3(position.x, position.y, target.localPosition.z);
            Window.KeepInside(target, handle);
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
}
