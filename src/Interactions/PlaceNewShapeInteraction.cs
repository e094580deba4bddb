using System;
using EyeSim.Interactions.Commands;
using EyeSim.World;
using UnityEngine;

namespace EyeSim.Interactions
{
    /// <summary>
    /// Places a new shape: it stands on the floor under the cursor until a click puts it down and
    /// adds it as an undoable command. A cancel destroys it.
    /// </summary>
    public class PlaceNewShapeInteraction : IMouseInteraction
    {
        private readonly Shape shape;
        // Height of the shape's origin above its lowest point, so it stands on the floor.
        private float baseHeight;

        public PlaceNewShapeInteraction(Shape shape)
        {
            this.shape = shape;
        }

        public bool Begin()
        {
            Transform transform = shape.transform;
            float lowest = transform.position.y;
            foreach (Collider collider in shape.GetComponentsInChildren<Collider>())
            {
                lowest = Mathf.Min(lowest, collider.bounds.min.y);
            }
            baseHeight = transform.position.y - lowest;
            return true;
        }

        public void Update()
        {
            if (MouseController.TryCursorOnFloor(camera, out Vector3 point)) shape.transform.position = point + Vector3.up * baseHeight;
        }

        public bool Click()
        {
            if (!MouseController.TryCursorOnFloor(camera, out Vector3 point)) return false;
            shape.transform.position = point + Vector3.up * baseHeight;
            CommandManager.Dispatch(new AddNewShapeCommand(shape));
            onComplete?.Invoke();
            return true;
        }

        public void Cancel()
        {
            UnityEngine.Object.Destroy(shape.gameObject);
            onCancel?.Invoke();
        }

        public bool hasUpdate => true;
        public MouseController.InteractionType interactionType => MouseController.InteractionType.ClickToComplete;
        public bool cameraEnabled => true;
        public Camera camera { get; set; }
        public event Action onCancel;
        public event Action onComplete;
    }
}
