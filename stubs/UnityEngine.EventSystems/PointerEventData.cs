// Stand-in for the engine's PointerEventData (UnityEngine.EventSystems): one pointer's state as handed to pointer handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public RaycastResult pointerPressRaycast { get; set; }

        public Vector2 position { get; set; }
        public int clickCount { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public InputButton button { get; set; } = InputButton.Left;

        // The cameras of the raycasters that found the current and the pressed object (null for an overlay canvas).
        public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;
    }
}
