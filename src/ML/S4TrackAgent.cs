/*
 * Trains a camera-driven robot to follow track lines with Unity ML-Agents. Each step,
 * CollectObservations turns pixel rows from the lower part of the camera image into binary left
 * and right boxes, adds them and the previous actions as observations, and stores where a line was
 * found in each box. OnActionReceived then drives the robot from two continuous actions and
 * rewards it from those stored line positions, ending the episode when both lines are lost or a
 * wall is hit. OnEpisodeBegin stops the robot and respawns it at a jittered spawn point.
 */
using System;
using System.Collections.Generic;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;
using EyeSim.Robots;

namespace EyeSim.ML
{
    public class S4TrackAgent : Agent
    {
        private VWDifferentialDriveController driveController;
        private CameraController cameraController;
        private Rigidbody rb;

        [Header("Spawn Points")]
        [SerializeField] private List<Transform> spawnPoints;

        [Header("Camera Settings")]
        [SerializeField] private int camWidth = 160;
        [SerializeField] private int camHeight = 120;
        [SerializeField] private int cameraIndex = 0;

        [Header("Sampling Boxes")]
        [SerializeField] private float bottomFraction = 0.3f;
        [SerializeField] private int numRows = 16;
        [SerializeField] private int samplesPerBox = 20;
        [SerializeField] private float leftBoxEnd = 0.4f;
        [SerializeField] private float rightBoxStart = 0.6f;

        [Header("Drive Settings")]
        [SerializeField] private float maxLinearSpeed = 0.15f;
        [SerializeField] private float maxAngularSpeed = 45.0f;
        [SerializeField] private bool allowReverse = false;

        [Header("Reward Settings")]
        [SerializeField] private float lineReward = 0.3f;
        [SerializeField] private float bothLinesBonus = 0.1f;
        [SerializeField] private float offCenterPenalty = 0.15f;
        [SerializeField] private float noLinePenalty = -1.0f;
        [SerializeField] private float stillnessPenalty = 0.05f;
        [SerializeField] private float collisionPenalty = -0.5f;
        [SerializeField] private float turnPenaltyScale = 0.008f;

        [Header("Testing")]
        [SerializeField] private bool ignoreLineDuringTesting = false;

        [Header("Spawn Settings")]
        [SerializeField] private float spawnPosJitter = 0.05f;
        [SerializeField] private float spawnRotJitter = 15.0f;
        [SerializeField] private float spawnSettleSeconds = 0.15f;
        [SerializeField] private float spawnGraceSeconds = 1.0f;

        private int episodeCount = 0;
        private float cumulativeReward = 0f;
        private float episodeStartTime = 0f;

        private float[][] leftSamples;
        private float[][] rightSamples;

        private bool leftLineDetected = false;
        private float leftLineCenter = 0f;
        private bool rightLineDetected = false;
        private float rightLineCenter = 0f;

        private float lastLinearAction = 0f;
        private float lastAngularAction = 0f;

        /// <summary>
        /// Caches the robot's components and allocates one sample array per row for each box. With
        /// the defaults the vector is 16 × 20 × 2 + 2 = 642 floats, which is what
        /// CollectObservations adds. A failure is logged, not thrown; CollectObservations allocates
        /// the arrays again if they stayed null.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                driveController = GetComponent<VWDifferentialDriveController>();
                cameraController = GetComponent<CameraController>();
                rb = GetComponent<Rigidbody>();

                leftSamples = new float[numRows][];
                rightSamples = new float[numRows][];
                for (int i = 0; i < numRows; i++)
                {
                    leftSamples[i] = new float[samplesPerBox];
                    rightSamples[i] = new float[samplesPerBox];
                }

                if (cameraController != null)
                {
                    cameraController.SetCameraResolution(cameraIndex, camWidth, camHeight);
                }

                int totalObs = numRows * samplesPerBox * 2 + 2;
                Debug.Log($"[S4Track] Initialized. Observations: {totalObs}");
            }
            catch (Exception e)
            {
                Debug.LogError($"[S4Track] INIT FAILED: {e.Message}");
            }
        }

        /// <summary>
        /// Clears per-episode state and stops the drive and rigidbody before moving the robot, so
        /// no velocity carries into the new pose. episodeStartTime starts the settle and grace
        /// windows used by OnActionReceived.
        /// </summary>
        public override void OnEpisodeBegin()
        {
            episodeCount++;
            cumulativeReward = 0f;
            episodeStartTime = Time.time;
            lastLinearAction = 0f;
            lastAngularAction = 0f;

            driveController?.VWSetSpeed(new Speed2D(0, 0));
            if (rb != null)
            {
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }

            if (spawnPoints != null && spawnPoints.Count > 0)
            {
                // The int overload of Random.Range excludes its maximum, so any list index can be
                // picked; position then moves by up to ±spawnPosJitter on X and Z and rotation by
                // up to ±spawnRotJitter degrees about Y.
                Transform chosen = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
                transform.position = chosen.position + new Vector3(
                    UnityEngine.Random.Range(-spawnPosJitter, spawnPosJitter),
                    0f,
                    UnityEngine.Random.Range(-spawnPosJitter, spawnPosJitter));

                transform.rotation = chosen.rotation * Quaternion.Euler(
                    0f,
                    UnityEngine.Random.Range(-spawnRotJitter, spawnRotJitter),
                    0f);
            }
        }

        public override void CollectObservations(VectorSensor sensor)
        {
            // Rebuilds the arrays if Initialize failed before allocating them, so the observation
            // count stays fixed.
            if (leftSamples == null || rightSamples == null)
            {
                leftSamples = new float[numRows][];
                rightSamples = new float[numRows][];
                for (int i = 0; i < numRows; i++)
                {
                    leftSamples[i] = new float[samplesPerBox];
                    rightSamples[i] = new float[samplesPerBox];
                }
            }

            // Any exception, including one from a missing camera controller, is logged and zeroes
            // every sample, so the agent still receives a full vector.
            try
            {
                Texture2D cameraImage = cameraController.GetCameraImage(cameraIndex);
                if (cameraImage != null)
                {
                    Color32[] pixels = cameraImage.GetPixels32();
                    int width = cameraImage.width;
                    int height = cameraImage.height;

                    for (int i = 0; i < numRows; i++)
                    {
                        // Spreads rows evenly from 0 to bottomFraction of the image height, which
                        // needs numRows of at least 2; with 16 rows and 0.3, i = 5 gives 5 / 15 ×
                        // 0.3 = 0.1. GetPixels32 stores rows from the bottom up, so these are the
                        // lowest rows of the picture.
                        float rowPercent = (float)i / (numRows - 1) * bottomFraction;

                        // Left box: 0.0 to leftBoxEnd
                        SampleBox(pixels, width, height, rowPercent, 0f, leftBoxEnd, leftSamples[i]);
                        // Right box: rightBoxStart to 1.0
                        SampleBox(pixels, width, height, rowPercent, rightBoxStart, 1f, rightSamples[i]);
                    }
                }
                else
                {
                    // Without an image every sample reads as background, which detection then
                    // treats as no line.
                    for (int i = 0; i < numRows; i++)
                    {
                        System.Array.Clear(leftSamples[i], 0, samplesPerBox);
                        System.Array.Clear(rightSamples[i], 0, samplesPerBox);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[S4Track] Camera failed: {e.Message}");
                for (int i = 0; i < numRows; i++)
                {
                    System.Array.Clear(leftSamples[i], 0, samplesPerBox);
                    System.Array.Clear(rightSamples[i], 0, samplesPerBox);
                }
            }

            // Push camera observations
            for (int i = 0; i < numRows; i++)
            {
                foreach (float val in leftSamples[i])
                {
                    sensor.AddObservation(val);
                }
            }
            // Order is every left row, then every right row, then the two previous actions; a
            // trained model depends on this order and on every size.
            for (int i = 0; i < numRows; i++)
            {
                foreach (float val in rightSamples[i])
                {
                    sensor.AddObservation(val);
                }
            }

            // Push 2 previous action observations
            sensor.AddObservation(lastLinearAction);
            // These are the values applied on the last step, after the reverse clamp.
            sensor.AddObservation(lastAngularAction);

            // Detect lines
            DetectLineAcrossRows(leftSamples, out leftLineDetected, out leftLineCenter);
            // Detection runs after the observations are added and its result is kept in fields;
            // OnActionReceived, which ML-Agents calls after collecting observations, reads them to
            // compute the reward.
            DetectLineAcrossRows(rightSamples, out rightLineDetected, out rightLineCenter);
        }

        /// <summary>
        /// For spawnSettleSeconds after the episode starts, the robot is held still and neither
        /// reward nor stored actions change.
        /// </summary>
        public override void OnActionReceived(ActionBuffers actions)
        {
            if (Time.time - episodeStartTime < spawnSettleSeconds)
            {
                driveController?.VWSetSpeed(new Speed2D(0, 0));
                return;
            }

            // Action 0 sets forward speed and action 1 turn rate, each scaled below; with the
            // defaults, 1 and -0.5 become 0.15 and -22.5.
            float linearAction = actions.ContinuousActions[0];
            float angularAction = actions.ContinuousActions[1];

            if (!allowReverse)
            {
                // Without reverse, negative forward actions become 0; that clamped value also
                // feeds the rewards and lastLinearAction.
                linearAction = Mathf.Max(0, linearAction);
            }

            driveController?.VWSetSpeed(new Speed2D(
                linearAction * maxLinearSpeed,
                angularAction * maxAngularSpeed));

            float reward = 0f;
            bool spawnGrace = Time.time - episodeStartTime < spawnGraceSeconds;

            // Neither box has a line: the full noLinePenalty (-1) applies and the episode ends,
            // except within spawnGraceSeconds, where only 5 % of it (-0.05) applies and the
            // episode goes on; ignoreLineDuringTesting also keeps it going. This penalty is added
            // at once, apart from the reward summed below.
            if (!leftLineDetected && !rightLineDetected)
            {
                float penalty = spawnGrace ? noLinePenalty * 0.05f : noLinePenalty;
                AddReward(penalty);
                cumulativeReward += penalty;

                if (!ignoreLineDuringTesting && !spawnGrace)
                {
                    EndEpisode();
                    return;
                }
            }
            else
            {
                // Two lines average their centers; with one line, its own center is used. Centers
                // run from -1 at the left of a box to 1 at its right.
                float combinedCenter;
                if (leftLineDetected && rightLineDetected)
                {
                    combinedCenter = (leftLineCenter + rightLineCenter) / 2f;
                }
                else if (rightLineDetected)
                {
                    combinedCenter = rightLineCenter;
                }
                else
                {
                    combinedCenter = leftLineCenter;
                }

                float offCenter = Mathf.Abs(combinedCenter);
                float centeringBonus = 1f - offCenter;

                // Example with lines at 0.2 and -0.4: combined -0.1, offCenter 0.1, bonus 0.9. At
                // full forward speed this gives 0.27 + 0.09 - 0.015 + 0.1 = 0.445 before the turn
                // penalty.
                reward += linearAction * centeringBonus * lineReward;
                reward += centeringBonus * 0.1f;
                reward -= offCenter * offCenterPenalty;

                if (leftLineDetected && rightLineDetected)
                {
                    reward += bothLinesBonus;
                }

                // Beyond 0.4 off center, a turn with the same sign as the center earns 0.08, and
                // any other action, including no turn, loses 0.06.
                if (offCenter > 0.4f)
                {
                    bool correctingWhenFar = (combinedCenter > 0 && angularAction > 0) ||
                                             (combinedCenter < 0 && angularAction < 0);
                    reward += correctingWhenFar ? 0.08f : -0.06f;
                }

                // Sharper turns cost more; a full turn at the default scale subtracts 0.008.
                reward -= Mathf.Abs(angularAction) * turnPenaltyScale;
            }

            // A nearly stopped robot loses stillnessPenalty scaled by the fixed timestep; with a
            // 0.02 s step that is 0.001.
            if (linearAction < 0.05f)
            {
                reward -= stillnessPenalty * Time.fixedDeltaTime;
            }

            AddReward(reward);
            cumulativeReward += reward;

            lastLinearAction = linearAction;
            lastAngularAction = angularAction;
        }

        /// <summary>
        /// Manual control: Up wins over Down and Left over Right when both are held; Right gives a
        /// positive turn, the sign that counts as correcting toward a line at a positive center.
        /// </summary>
        public override void Heuristic(in ActionBuffers actionsOut)
        {
            var continuousActionsOut = actionsOut.ContinuousActions;
            continuousActionsOut[0] = Input.GetKey(KeyCode.UpArrow) ? 1f :
                                      Input.GetKey(KeyCode.DownArrow) ? -1f : 0f;
            continuousActionsOut[1] = Input.GetKey(KeyCode.LeftArrow) ? -1f :
                                      Input.GetKey(KeyCode.RightArrow) ? 1f : 0f;
        }

        /// <summary>
        /// Touching any object tagged Wall costs collisionPenalty (-0.5) and ends the episode.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Wall"))
            {
                AddReward(collisionPenalty);
                cumulativeReward += collisionPenalty;
                EndEpisode();
            }
        }

        /// <summary>
        /// Reads samplesPerBox pixels across one image row between xStart and xEnd, given as
        /// fractions of the width, and writes 1 for bright and 0 for dark into output.
        /// </summary>
        private void SampleBox(Color32[] pixels, int width, int height, float rowPercent,
                               float xStart, float xEnd, float[] output)
        {
            int row = Mathf.Clamp(Mathf.RoundToInt(rowPercent * height), 0, height - 1);
            int startX = Mathf.RoundToInt(xStart * width);
            int endX = Mathf.RoundToInt(xEnd * width);
            int boxWidth = endX - startX;
            // Integer step: at 160 px the left box spans 0 to 64, so step = 64 / 20 = 3 and
            // columns 0, 3 … 57 are read. A box narrower than samplesPerBox uses step 1 and can
            // read past xEnd, with columns clamped to the image.
            int step = Mathf.Max(1, boxWidth / samplesPerBox);

            float minBrightness = 1f;
            float maxBrightness = 0f;

            for (int i = 0; i < samplesPerBox; i++)
            {
                int col = Mathf.Clamp(startX + i * step, 0, width - 1);
                Color32 pixel = pixels[row * width + col];
                // Luma with 0.299/0.587/0.114 weights, scaled to 0–1.
                float brightness = (pixel.r * 0.299f + pixel.g * 0.587f + pixel.b * 0.114f) / 255f;
                if (brightness < minBrightness) minBrightness = brightness;
                if (brightness > maxBrightness) maxBrightness = brightness;
            }

            float contrast = maxBrightness - minBrightness;
            // The threshold adapts to the row: min 0.2 and max 0.9 give 0.2 + 0.7 × 0.6 = 0.62. At
            // contrast 0.08 or less the threshold of 2 exceeds any brightness, so a uniform row
            // marks nothing bright.
            float dynamicThreshold = contrast > 0.08f ? minBrightness + contrast * 0.6f : 2f;

            for (int i = 0; i < samplesPerBox; i++)
            {
                int col = Mathf.Clamp(startX + i * step, 0, width - 1);
                Color32 pixel = pixels[row * width + col];
                float brightness = (pixel.r * 0.299f + pixel.g * 0.587f + pixel.b * 0.114f) / 255f;
                output[i] = brightness > dynamicThreshold ? 1f : 0f;
            }
        }
        
        /// <summary>
        /// Picks the row with the most bright samples (at least 2; ties keep the earlier row) and
        /// reports the midpoint between its first and last bright sample. Bright samples are
        /// counted across the whole row, not only adjacent ones.
        /// </summary>
        private void DetectLineAcrossRows(float[][] allRows, out bool detected, out float center)
        {
            int maxRun = 0, bestStart = -1, bestEnd = -1;

            for (int row = 0; row < allRows.Length; row++)
            {
                int runStart = -1, runEnd = -1, runLen = 0;

                for (int i = 0; i < allRows[row].Length; i++)
                {
                    if (allRows[row][i] > 0.5f)
                    {
                        runLen++;
                        if (runStart == -1) runStart = i;
                        runEnd = i;
                    }
                }

                if (runLen >= 2 && runLen > maxRun)
                {
                    maxRun = runLen;
                    bestStart = runStart;
                    bestEnd = runEnd;
                }
            }

            if (bestStart == -1)
            {
                detected = false;
                center = 0f;
                return;
            }

            detected = true;
            int rowWidth = allRows[0].Length;
            // Maps the midpoint index to -1 … 1: bright samples 12 to 15 of 20 give 13.5 / 19 × 2
            // - 1 ≈ 0.42.
            center = (((bestStart + bestEnd) / 2f) / (rowWidth - 1)) * 2f - 1f;
        }

        /// <summary>
        /// Editor view of the last detection: lower sphere for the right box, higher for the left,
        /// each with a sideways ray scaled by its line center.
        /// </summary>
        void OnDrawGizmos()
        {
            UnityEngine.Gizmos.color = rightLineDetected ? Color.green : Color.red;
            UnityEngine.Gizmos.DrawSphere(transform.position + Vector3.up * 0.3f, 0.05f);

            UnityEngine.Gizmos.color = leftLineDetected ? Color.cyan : Color.grey;
            UnityEngine.Gizmos.DrawSphere(transform.position + Vector3.up * 0.45f, 0.04f);

            if (rightLineDetected)
            {
                UnityEngine.Gizmos.color = Color.yellow;
                UnityEngine.Gizmos.DrawRay(transform.position + Vector3.up * 0.3f,
                               transform.right * rightLineCenter * 0.3f);
            }
            if (leftLineDetected)
            {
                UnityEngine.Gizmos.color = Color.cyan;
                UnityEngine.Gizmos.DrawRay(transform.position + Vector3.up * 0.45f,
                               transform.right * leftLineCenter * 0.2f);
            }
        }
    }
}
