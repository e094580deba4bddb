/*
 * Drives a robot through ML-Agents with heavy logging, to check that each step of the agent loop
 * reaches the drive controller. Initialize caches the sibling components and sets the flag that
 * Update watches. OnEpisodeBegin stops and moves the robot. OnActionReceived turns the two
 * continuous actions into a scaled Drive call, and Heuristic fills those actions from the arrow
 * keys. CollectObservations feeds only constant zeros, and pressing Space calls Drive directly,
 * outside the agent loop.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;
using EyeSim.Robots;

namespace EyeSim.ML
{
    public class S4AgentControllerDebug : Agent
    {
        // Components
        private VWDifferentialDriveController driveController;
        private PSDController psdController;
        private CameraController cameraController;
        private Rigidbody rb;

        // Spawn Points
        [SerializeField] private List<Transform> spawnPoints;

        // Debug counters
        private int frameCount = 0;
        /// <summary>
        /// Set only at the end of Initialize; Update logs a warning on every frame while it is
        /// still false.
        /// </summary>
        private bool hasLoggedComponents = false;

        public override void Initialize()
        {
            Debug.Log("=== S4AgentControllerDebug: Initialize() called ===");

            // GetComponent looks only on this GameObject, so a component on a child or parent
            // leaves its field null, and every later use checks for null.
            driveController = GetComponent<VWDifferentialDriveController>();
            psdController = GetComponent<PSDController>();
            cameraController = GetComponent<CameraController>();
            rb = GetComponent<Rigidbody>();

            Debug.Log($"VWDifferentialDriveController found: {driveController != null}");
            Debug.Log($"PSDController found: {psdController != null}");
            Debug.Log($"CameraController found: {cameraController != null}");
            Debug.Log($"Rigidbody found: {rb != null}");
            Debug.Log($"Spawn points assigned: {spawnPoints != null && spawnPoints.Count > 0}");

            if (driveController != null)
            {
                Debug.Log("DriveController type: " + driveController.GetType().Name);
                Debug.Log("DriveController enabled: " + driveController.enabled);
            }

            hasLoggedComponents = true;
        }

        public override void OnEpisodeBegin()
        {
            Debug.Log("=== OnEpisodeBegin() called ===");

            // Stop robot
            if (driveController != null)
            {
                // Clearing the drive command before the teleport keeps the previous episode's
                // motion from continuing at the new start pose.
                driveController.Drive(0f, 0f);  // NON-SCALED call for stop
                Debug.Log("Called Drive(0, 0) to stop robot");
            }

            // Reset velocities
            if (rb != null)
            {
                // Zeroing both velocities keeps leftover momentum from moving the robot after it
                // is placed.
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                Debug.Log("Reset Rigidbody velocities");
            }

            // Teleport to spawn point
            if (spawnPoints != null && spawnPoints.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so with 3 spawn
                // points the index is 0, 1 or 2; with none assigned, the robot stays where the
                // episode ended.
                Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
                transform.position = spawnPoint.position;
                transform.rotation = spawnPoint.rotation;
                Debug.Log($"Teleported to spawn point: {spawnPoint.name}");
            }
        }

        public override void CollectObservations(VectorSensor sensor)
        {
            // Debug logging every 60 frames
            frameCount++;
            // frameCount counts calls to this method, not rendered frames, so the log appears on
            // calls 60, 120, 180 and so on.
            if (frameCount % 60 == 0)
            {
                Debug.Log($"CollectObservations() called (frame {frameCount})");
            }

            // Dummy observations for debugging
            for (int i = 0; i < 63; i++)
            {
                // ML-Agents compares the number of added values with the behavior's configured
                // vector observation size, so changing 63 means changing that setting too.
                sensor.AddObservation(0f);
            }
        }

        public override void OnActionReceived(ActionBuffers actions)
        {
            // Reading indexes 0 and 1 requires the behavior to have at least two continuous
            // actions.
            float linear_req = actions.ContinuousActions[0];
            float angular_req = actions.ContinuousActions[1];

            Debug.Log($"OnActionReceived: linear={linear_req:F2}, angular={angular_req:F2}");

            // Try to call drive
            if (driveController != null)
            {
                // Scale for safety
                float linear = linear_req * 0.3f;
                // Example: actions (1, -0.5) become Drive(0.3, -30).
                float angular = angular_req * 60f;

                Debug.Log($"Calling Drive({linear:F2}, {angular:F2})");
                driveController.Drive(linear, angular);
                Debug.Log("Drive() completed");
            }
            else
            {
                Debug.LogError("driveController is NULL! Cannot drive.");
            }
        }

        public override void Heuristic(in ActionBuffers actionsOut)
        {
            var continuousActionsOut = actionsOut.ContinuousActions;
            float forward = 0f;
            float turn = 0f;

            // Arrow keys
            if (Input.GetKey(KeyCode.UpArrow))
            {
                forward = 1f;
                Debug.Log("UP ARROW PRESSED");
            }
            // Checked after Up, so holding both arrows gives forward = -1; likewise Right wins
            // over Left with turn = 1.
            if (Input.GetKey(KeyCode.DownArrow))
            {
                forward = -1f;
                Debug.Log("DOWN ARROW PRESSED");
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                turn = -1f;
                Debug.Log("LEFT ARROW PRESSED");
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                turn = 1f;
                Debug.Log("RIGHT ARROW PRESSED");
            }

            // Keys give only -1, 0 or 1, which OnActionReceived scales like any other action, so
            // Up alone becomes Drive(0.3, 0).
            continuousActionsOut[0] = forward;
            continuousActionsOut[1] = turn;

            // Logs only while a key is held, so idle decision steps add no lines.
            if (forward != 0f || turn != 0f)
            {
                Debug.Log($"Heuristic output: forward={forward}, turn={turn}");
            }
        }

        /// <summary>
        /// Agent derives from MonoBehaviour, so Unity calls this every frame alongside the agent
        /// callbacks.
        /// </summary>
        private void Update()
        {
            // Periodically check if Initialize() was called
            if (!hasLoggedComponents)
            {
                Debug.LogWarning("Initialize() has not been called yet!");
            }

            // Test direct drive call
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Debug.Log("=== SPACE PRESSED - Testing Direct Drive ===");
                if (driveController != null)
                {
                    Debug.Log("Attempting Drive(0.2, 0)...");
                    // This command bypasses OnActionReceived and is replaced by the next action
                    // step's Drive call; it shows whether the controller moves the robot at all.
                    driveController.Drive(0.2f, 0f);
                    Debug.Log("Drive command sent");
                }
                else
                {
                    Debug.LogError("driveController is NULL!");
                }
            }
        }
    }
}
