using EyeSim.Interactions;
using EyeSim.Utils;
using UnityEngine;
using UnityEngine.InputSystem;

namespace EyeSim
{
    /// <summary>
    /// Runs one mouse interaction at a time (dragging an object, placing a wall or shape, moving a
    /// gizmo) and feeds it the mouse: Update every frame, Click on the left button, Cancel on
    /// Escape.
    /// </summary>
    public class MouseController : Singleton<MouseController>
    {
        public enum InteractionType
        {
            /// <summary>Started with the button down; releasing it clicks.</summary>
            HoldUntilComplete,
            /// <summary>Each press clicks, until a click completes it.</summary>
            ClickToComplete
        }

        private IMouseInteraction current;
        private int startFrame;

        /// <summary>True while no interaction runs.</summary>
        public bool available => current == null;

        /// <summary>
        /// Starts an interaction with the main camera. With <paramref name="interrupt"/> a running
        /// interaction is cancelled for it; without, it is cancelled itself while another runs, as
        /// the gizmo handles polled every frame must not break into a placement.
        /// </summary>
        public void StartInteraction(IMouseInteraction interaction, bool interrupt = true)
        {
            if (current != null)
            {
                if (!interrupt)
                {
                    interaction.Cancel();
                    return;
                }
                CancelInteraction();
            }

            interaction.camera = Camera.main;
            if (!interaction.Begin()) return;
            current = interaction;
            // The press or click that started it is not its first click.
            startFrame = Time.frameCount;
            SetCameraControls(interaction.cameraEnabled);
        }

        /// <summary>Centres the scene camera on the object.</summary>
        public void FocusOnObject(PlaceableObject target)
        {
            if (CameraController.Instance != null)
            {
                CameraController.Instance.Focus(target.transform.position);
            }
        }

        private void Update()
        {
            if (current == null) return;

            Keyboard keyboard = Keyboard.current;
            if (keyboard != null && keyboard.escapeKey.wasPressedThisFrame)
            {
                CancelInteraction();
                return;
            }

            IMouseInteraction interaction = current;
            if (interaction.hasUpdate) interaction.Update();

            bool click = interaction.interactionType == InteractionType.HoldUntilComplete
                ? Input.GetMouseButtonUp(0)
                : Input.GetMouseButtonDown(0) && Time.frameCount != startFrame;
            if (click && interaction.Click()) EndInteraction();
        }

        private void CancelInteraction()
        {
            IMouseInteraction interaction = current;
            EndInteraction();
            interaction.Cancel();
        }

        private void EndInteraction()
        {
            current = null;
            SetCameraControls(true);
        }

        private static readonly Plane Floor = new Plane(Vector3.up, Vector3.zero);

        /// <summary>The point on the floor under the cursor, as seen through the camera.</summary>
        public static bool TryCursorOnFloor(Camera camera, out Vector3 point)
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

        private static void SetCameraControls(bool enabled)
        {
            if (CameraController.Instance != null) CameraController.Instance.enabled = enabled;
        }
    }
}
