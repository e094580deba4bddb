using System;
using EyeSim.Interactions.Commands;
using UnityEngine;

namespace EyeSim.Interactions
{
    /// <summary>
    /// Drags a placed object over the scene: it rests on whatever is under the cursor, the robot
    /// rotate keys turn it, and releasing the button puts it down where the placement is valid, as
    /// one undoable move. An invalid spot or a cancel returns it to where it was picked up.
    /// </summary>
    public class PickUpObjectInteraction : IMouseInteraction
    {
        // Degrees per second while a rotate key is held.
        private const float RotateSpeed = 90f;

        private readonly PlaceableObject target;
        private Vector3 startPosition;
        private Quaternion startRotation;

        public PickUpObjectInteraction(PlaceableObject target)
        {
            this.target = target;
        }

        public bool Begin()
        {
            // A locked object, or one still being placed, stays where it is.
            if (!target.isMoveable) return false;
            Transform transform = target.transform;
            startPosition = transform.position;
            startRotation = transform.rotation;
            target.BeginPlacement();
            return true;
        }

        public void Update()
        {
            Transform transform = target.transform;
            if (!InputManager.typing)
            {
                // Rotate left turns counter-clockwise seen from above, which is a negative yaw.
                float turn = (InputManager.KeyHeld(Settings.RotateRightKey) ? 1f : 0f) - (InputManager.KeyHeld(Settings.RotateLeftKey) ? 1f : 0f);
                if (turn != 0f) transform.Rotate(0f, turn * RotateSpeed * Time.unscaledDeltaTime, 0f, Space.World);
            }
            target.LevelTilt();

            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            if (target.TryGroundUnderCursor(ray, out Vector3 point))
            {
                transform.position = target.PlacementPositionAbove(point);
            }
        }

        public bool Click()
        {
            if (!target.validPlacement)
            {
                Cancel();
                return true;
            }

            Transform transform = target.transform;
            target.CompletePlacement();
            if (transform.position != startPosition || transform.rotation != startRotation)
            {
                CommandManager.Dispatch(new MoveCommand(transform, startPosition, transform.position, startRotation, transform.rotation, false));
            }
            onComplete?.Invoke();
            return true;
        }

        public void Cancel()
        {
            target.transform.SetPositionAndRotation(startPosition, startRotation);
            target.CompletePlacement();
            onCancel?.Invoke();
        }

        public bool hasUpdate => true;
        public MouseController.InteractionType interactionType => MouseController.InteractionType.HoldUntilComplete;
        public bool cameraEnabled => true;
        public Camera camera { get; set; }
        public event Action onCancel;
        public event Action onComplete;
    }
}
