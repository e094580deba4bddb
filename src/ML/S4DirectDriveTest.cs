/*
 * Drives the robot from the arrow keys every frame without ML-Agents: Start caches the drive
 * controller, and Update turns the key states into a scaled Drive call or a stop.
 */
using UnityEngine;
using EyeSim.Robots;

namespace EyeSim.ML
{
    /// <summary>
    /// Test direct drive without ML-Agents.
    /// Used to verify that robot can move with arrow key input.
    /// </summary>
    public class S4DirectDriveTest : MonoBehaviour
    {
        private VWDifferentialDriveController driveController;

        /// <summary>
        /// Scale factors for a full key press; with the defaults, Up gives Drive(0.3, 0) and Right
        /// gives Drive(0, 60), the same scaling the agent applies to its actions.
        /// </summary>
        [SerializeField] private float maxLinearSpeed = 0.3f;
        [SerializeField] private float maxAngularSpeed = 60f;

        private void Start()
        {
            driveController = GetComponent<VWDifferentialDriveController>();
            if (driveController == null)
            {
                Debug.LogError("[S4DirectDriveTest] NO VWDifferentialDriveController FOUND!");
                return;
            }

            Debug.Log("[S4DirectDriveTest] Drive controller found. Use arrow keys to drive.");
        }

        private void Update()
        {
            // Start leaves the field null when the controller is missing, so every frame returns
            // here and sends nothing.
            if (driveController == null)
                return;

            // Get arrow key input
            float forward = 0f;
            float turn = 0f;

            if (Input.GetKey(KeyCode.UpArrow))
            {
                forward = 1f;
                Debug.Log("UP ARROW - DRIVING FORWARD");
            }
            // Checked after Up, so holding both arrows gives -1; Right likewise wins over Left.
            if (Input.GetKey(KeyCode.DownArrow))
            {
                forward = -1f;
                Debug.Log("DOWN ARROW - DRIVING BACKWARD");
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                turn = -1f;
                Debug.Log("LEFT ARROW - TURNING LEFT");
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                turn = 1f;
                Debug.Log("RIGHT ARROW - TURNING RIGHT");
            }

            // Scale input by max speeds
            float linear = forward * maxLinearSpeed;
            // Example: Down gives linear -0.3 with the default maximum. With no key held, both
            // values stay 0 and Drive(0, 0) is sent on that frame, so releasing the keys stops the
            // robot at once.
            float angular = turn * maxAngularSpeed;

            // Call Drive
            if (forward != 0f || turn != 0f)
            {
                Debug.Log($"Calling Drive({linear:F2}, {angular:F2})");
                driveController.Drive(linear, angular);
            }
            else
            {
                // Stop when no input
                driveController.Drive(0f, 0f);
            }
        }
    }
}
