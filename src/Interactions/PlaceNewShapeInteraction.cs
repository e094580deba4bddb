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
        private static readonly Plane Floor = new Plane(Vector3.up, Vector3.zero);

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
            if (TryCursorOnFloor(out Vector3 point)) shape.transform.position = point + Vector3.up * baseHeight;
        }

        public bool Click()
        {
            if (!TryCursorOnFloor(out Vector3 point)) return false;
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

        private bool TryCursorOnFloor(out Vector3 point)
        {
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            if (Floor.Raycast(ray, out float enter))
            {
                point = ray.GetPoint(enter);
                return true;
            }
            point = default;
            return false;
        }

        public bool hasUpdate => true;
        public MouseController.InteractionType interactionType => MouseController.InteractionType.ClickToComplete;
        public bool cameraEnabled => true;
        public Camera camera { get; set; }
        public event Action onCancel;
        public event Action onComplete;
    }
}
