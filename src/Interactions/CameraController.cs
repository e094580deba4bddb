using EyeSim.Robots;
using EyeSim.Utils;
using UnityEngine;
using UnityEngine.InputSystem;

namespace EyeSim.Interactions
{
    /// <summary>
    /// The scene camera's controller, on the main camera. The camera orbits a pivot point: a right
    /// drag orbits, a middle drag or WASD pans, the wheel zooms, with the speeds of the Controls
    /// settings. In trackpad mode a two-finger scroll orbits, Ctrl/Cmd+scroll (a pinch) zooms and
    /// Shift+scroll pans. Ctrl/Cmd and the reset key restore the starting view.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraController : Singleton<CameraController>
    {
        private const float MinPitch = 5f, MaxPitch = 89f;
        private const float MinDistance = 0.1f, MaxDistance = 200f;
        // Radians per pixel of drag at an orbit sensitivity of 1.
        private const float OrbitScale = 0.035f;
        // A trackpad scroll unit counts as this many pixels of drag.
        private const float TrackpadPixelsPerScroll = 10f;
        // Pivot distance taken when the starting view does not look down at the floor.
        private const float DefaultDistance = 5f;

        private Camera cam;
        private Vector3 pivot;
        private float yaw, pitch, distance;
        private Vector3 startPosition;
        private Quaternion startRotation;
        private bool following;
        private Vector3 lastMousePosition;

        protected override void Awake()
        {
            base.Awake();
            cam = GetComponent<Camera>();
        }

        private void Start()
        {
            // The pose the scene set up is the one ResetCamera returns to.
            startPosition = transform.position;
            startRotation = transform.rotation;
            TakePose(startPosition, startRotation);
            ApplyBackgroundColor();
        }

        private void OnEnable()
        {
            // A drag made while the controls were off does not jump the camera.
            lastMousePosition = Input.mousePosition;
        }

        private void Update()
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector3 drag = mousePosition - lastMousePosition;
            lastMousePosition = mousePosition;

            if (Input.GetMouseButton(1)) Orbit(drag.x, drag.y);
            if (Input.GetMouseButton(2)) Pan(drag.x, drag.y);

            Vector2 scroll = Input.mouseScrollDelta;
            if (scroll != Vector2.zero)
            {
                if (!Settings.TrackpadMode || CommandHeld()) Zoom(scroll.y);
                else if (ShiftHeld()) Pan(scroll.x * TrackpadPixelsPerScroll, scroll.y * TrackpadPixelsPerScroll);
                else Orbit(scroll.x * TrackpadPixelsPerScroll, scroll.y * TrackpadPixelsPerScroll);
            }

            // Keys are left to a text field that is being typed into.
            if (InputManager.typing) return;
            KeyboardPan();
            if (CommandHeld() && InputManager.KeyPressed(Settings.ResetCameraKey)) ResetCamera();
        }

        private void LateUpdate()
        {
            // Robots have moved by now, so the followed one is framed where it is this frame.
            Robot target = Robot.SelectedRobot;
            if (following && target != null) pivot = target.transform.position;
            ApplyPose();
        }

        /// <summary>Restores the starting view and stops following.</summary>
        public void ResetCamera()
        {
            following = false;
            TakePose(startPosition, startRotation);
            ApplyPose();
        }

        /// <summary>Keeps the selected robot at the centre of the view, or stops doing so.</summary>
        public void ToggleFollowSelectedRobot()
        {
            following = !following;
        }

        public void ApplyBackgroundColor()
        {
            // The colour only shows with a solid colour clear.
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = Settings.CameraBackgroundColor;
        }

        /// <summary>Orbits about this point from now on, at the same angle and distance.</summary>
        public void Focus(Vector3 point)
        {
            pivot = point;
            ApplyPose();
        }

        /// <summary>
        /// Reads the orbit from a camera pose: the pivot is where the view meets the floor.
        /// </summary>
        private void TakePose(Vector3 position, Quaternion rotation)
        {
            Vector3 euler = rotation.eulerAngles;
            yaw = euler.y;
            pitch = Mathf.Clamp(Mathf.DeltaAngle(0f, euler.x), MinPitch, MaxPitch);
            Vector3 forward = rotation * Vector3.forward;
            distance = forward.y < -0.01f ? Mathf.Clamp(-position.y / forward.y, MinDistance, MaxDistance) : DefaultDistance;
            pivot = position + forward * distance;
        }

        private void ApplyPose()
        {
            Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
            transform.SetPositionAndRotation(pivot - rotation * Vector3.forward * distance, rotation);
        }

        private void Orbit(float dx, float dy)
        {
            float degreesPerPixel = Settings.OrbitSensitivity * OrbitScale * Mathf.Rad2Deg;
            // Dragging up lowers the camera unless the Y axis is inverted.
            float vertical = Settings.InvertY ? dy : -dy;
            yaw += dx * degreesPerPixel;
            pitch = Mathf.Clamp(pitch + vertical * degreesPerPixel, MinPitch, MaxPitch);
        }

        /// <summary>Moves the pivot so the point under the cursor at pivot depth follows the drag.</summary>
        private void Pan(float dx, float dy)
        {
            float unitsPerPixel = 2f * distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / cam.pixelHeight;
            pivot -= (transform.right * dx + transform.up * dy) * unitsPerPixel;
        }

        private void Zoom(float notches)
        {
            // Each notch towards the pivot takes the zoom speed's fraction off the distance.
            distance = Mathf.Clamp(distance * Mathf.Pow(1f + Settings.ScrollZoomSpeed, -notches), MinDistance, MaxDistance);
        }

        private void KeyboardPan()
        {
            Keyboard keyboard = Keyboard.current;
            if (keyboard == null) return;
            float right = (keyboard[Key.D].isPressed ? 1f : 0f) - (keyboard[Key.A].isPressed ? 1f : 0f);
            float forward = (keyboard[Key.W].isPressed ? 1f : 0f) - (keyboard[Key.S].isPressed ? 1f : 0f);
            if (right == 0f && forward == 0f) return;

            // Along the floor in the direction the camera faces; unscaled, so it works while paused.
            Quaternion heading = Quaternion.Euler(0f, yaw, 0f);
            Vector3 move = heading * new Vector3(right, 0f, forward);
            pivot += move.normalized * (Settings.PanSpeed * Time.unscaledDeltaTime);
        }

        private static bool CommandHeld()
        {
            Keyboard keyboard = Keyboard.current;
            return keyboard != null && (keyboard[Key.LeftCtrl].isPressed || keyboard[Key.RightCtrl].isPressed ||
                                        keyboard[Key.LeftMeta].isPressed || keyboard[Key.RightMeta].isPressed);
        }

        private static bool ShiftHeld()
        {
            Keyboard keyboard = Keyboard.current;
            return keyboard != null && (keyboard[Key.LeftShift].isPressed || keyboard[Key.RightShift].isPressed);
        }
    }
}
