using System;
using EyeSim.Interactions.Commands;
using EyeSim.World;
using UnityEngine;

namespace EyeSim.Interactions
{
    /// <summary>
    /// Places a new wall on the floor: it follows the cursor until the first click fixes its start
    /// point, then stretches to the cursor until the second click fixes its end point and adds it
    /// as an undoable command. A cancel destroys it.
    /// </summary>
    public class PlaceNewWallInteraction : IMouseInteraction
    {
        private readonly Wall wall;
        private bool startPlaced;
        private Vector3 startPoint;

        public PlaceNewWallInteraction(Wall wall)
        {
            this.wall = wall;
        }

        public bool Begin()
        {
            return true;
        }

        public void Update()
        {
            if (!MouseController.TryCursorOnFloor(camera, out Vector3 point)) return;
            if (startPlaced)
            {
                wall.SetEndPoint(point);
                return;
            }
            // Until the start is fixed the whole wall moves, keeping its length and direction.
            Transform transform = wall.transform;
            Vector3 length = transform.right * transform.localScale.x;
            length.y = 0f;
            wall.SetStartPoint(point);
            wall.SetEndPoint(point + length);
        }

        public bool Click()
        {
            if (!MouseController.TryCursorOnFloor(camera, out Vector3 point)) return false;
            if (!startPlaced)
            {
                startPlaced = true;
                startPoint = point;
                wall.SetStartPoint(point);
                wall.SetEndPoint(point);
                return false;
            }
            // A wall needs some length; a click on its start point is ignored.
            if (Vector3.Distance(startPoint, point) < 1e-3f) return false;

            wall.SetEndPoint(point);
            CommandManager.Dispatch(new AddNewWallCommand(wall));
            onComplete?.Invoke();
            return true;
        }

        public void Cancel()
        {
            UnityEngine.Object.Destroy(wall.gameObject);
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
