using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using EyeSim.Robots.Commands;
using EyeSim.UI;
using EyeSim.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EyeSim.Robots
{
    /// <summary>
    /// Base for placed robots: drains its command queue each frame while the simulation runs, drags
    /// a trail, and owns the outline and LCD highlight that mark it as selected.
    /// </summary>
    public abstract class Robot : PlaceableObject
    {
        private readonly List<IRobotCommand> executedCommands = new();
        private readonly Queue<IRobotCommand> commandQueue = new();

        public static Robot SelectedRobot;
        public LCDCanvasTest LCD { get; set; }
        public bool LCDClosedByUser { get; set; }
        public TcpClient ProgramClient { get; set; }
        public System.Diagnostics.Process LaunchedProcess { get; set; }
        public int PendingKeyMask { get; set; }
        /// <summary>
        /// Returns a new read-only wrapper on each access; it reflects the live list rather than a
        /// snapshot, so callers shouldn't hold it across frames.
        /// </summary>
        public ReadOnlyCollection<IRobotCommand> ExecutedCommands => new(executedCommands);

        public event Action<IRobotCommand> OnCommandExecuted;

        /// <summary>
        /// Cap on the executed-command history; older entries are dropped from the front once it's
        /// exceeded.
        /// </summary>
        private const int MaxExecutedCommandHistory = 256;

        [CanBeNull] private DriveController driveController;

        /// <summary>
        /// Tracing. The robot drags a trail behind it while tracing is enabled.
        /// A child node holds the trail and is pinned to the robot's position every frame; being parented
        /// under the robot, it lives and dies with the robot.
        /// </summary>
        private TrailRenderer trail;
        private Transform traceNode;

        /// <summary>
        /// Height of the trail above the floor, so the ground plane can't swallow it.
        /// </summary>
        private const float TraceLift = 0.03f;

        /// <summary>
        /// Colour shared by the robot's highlight outline and its trail. Each robot takes the next entry, so
        /// robots are told apart by colour at a glance, and it stays the same robot's colour from the moment
        /// it's placed.
        /// </summary>
        public Color HighlightColor { get; private set; } = Color.white;

        // Bright, well-separated colours, so the robots are told apart.
        private static readonly Color[] IdentityColours = new[]
        {
            new Color(0.34f, 0.60f, 0.75f),
            new Color(1.00f, 0.84f, 0.25f),
            new Color(1.00f, 0.52f, 0.10f),
            new Color(1.00f, 0.45f, 0.75f),
            new Color(0.35f, 0.87f, 0.42f)
        };

        /// <summary>
        /// Fixed seed, so colours past the palette come out in the same order on every run: the
        /// sixth robot always gets the same hue.
        /// </summary>
        private const int IdentityColourSeed = 20260910;

        /// <summary>
        /// Hues already handed out, so later robots are kept apart from every earlier one.
        /// </summary>
        private static System.Random identityRandom;
        private static System.Collections.Generic.List<float> usedHues;

        private static int identityColourCursor;

        /// <summary>
        /// Frame of the last Identify() — so the deselect-on-click handler knows the click was ours.
        /// </summary>
        public static int LastIdentifyFrame { get; private set; } = -1;

        /// <summary>
        /// Hands out one colour per call and advances the shared cursor, so two robots never take
        /// the same palette entry. The first five calls return the palette; later ones return
        /// generated hues.
        /// </summary>
        private static Color NextIdentityColour()
        {
            int index = identityColourCursor++;
            if (index < IdentityColours.Length)
                return IdentityColours[index];

            // Past the palette: a random hue, resampled until it's at least a fixed distance from every
            // colour already handed out (palette and earlier generated ones).
            const float minDistance = 0.08f;

            // Seeded lazily with the palette's hues, so generated colours also keep clear of the
            // fixed ones.
            if (usedHues == null)
            {
                usedHues = new System.Collections.Generic.List<float>();
                foreach (Color used in IdentityColours)
                {
                    Color.RGBToHSV(used, out float usedHue, out _, out _);
                    usedHues.Add(usedHue);
                }
            }
            if (identityRandom == null)
                identityRandom = new System.Random(IdentityColourSeed);

            float hue = 0f;
            // Bounded at 32 tries: if no free hue turns up, the last sample is used anyway, so
            // once the circle fills, colours may sit closer than minDistance but the call still
            // returns.
            for (int attempt = 0; attempt < 32; ++attempt)
            {
                hue = (float)identityRandom.NextDouble();
                if (HueIsFree(hue, minDistance))
                    break;
                // too close to an earlier robot — try another
            }

            // Added even when it was taken as a fallback, so later robots keep away from it too.
            usedHues.Add(hue);
            return Color.HSVToRGB(hue, 0.7f, 0.98f);
        }

        private static bool HueIsFree(float hue, float minDistance)
        {
            foreach (float used in usedHues)
            {
                float distance = Mathf.Abs(hue - used);
                // Hue wraps at 1, so 0.97 and 0.02 are 0.05 apart, not 0.95.
                float wrapped = Mathf.Min(distance, 1f - distance); // hue is a circle
                if (wrapped < minDistance)
                    return false;
            }
            return true;
        }

        private static Material sharedTraceMaterial;

        /// <summary>
        /// One material shared by every robot's trail; returns null if the shader is missing, and
        /// the trail then keeps its default material.
        /// </summary>
        private static Material TraceMaterial()
        {
            if (sharedTraceMaterial != null)
                return sharedTraceMaterial;

            Shader shader = Shader.Find("Sprites/Default");
            if (shader == null)
            {
                Debug.LogWarning("[Robot] Sprites/Default not found — robot traces will render untextured.");
                return null;
            }

            sharedTraceMaterial = new Material(shader) { name = "RobotTrace (shared)" };
            return sharedTraceMaterial;
        }

        protected virtual void Awake()
        {
            driveController = GetComponent<DriveController>();

            // The trace node must be created before PinTrace runs; Update returns early while it's
            // null.
            var traceGo = new GameObject("Trace");
            traceNode = traceGo.transform;
            traceNode.SetParent(transform, false);
            VisualiseLayer.Apply(traceGo);

            trail = traceGo.AddComponent<TrailRenderer>();
            trail.startWidth = 0.011f;
            trail.endWidth = 0.011f;
            // Infinite time keeps every point until DisableTrail clears it, so a long run grows
            // the trail without limit.
            trail.time = Mathf.Infinity; // stays until cleared — no fading
            trail.minVertexDistance = 0.005f;
            trail.enabled = false;

            // Taken in Awake, so the colour is fixed once per robot and the outline and trail
            // share it.
            HighlightColor = NextIdentityColour();

            Material mat = TraceMaterial();
            if (mat != null)
                trail.sharedMaterial = mat;

            trail.startColor = HighlightColor;
            trail.endColor = HighlightColor;
        }

        public bool TraceEnabled => trail != null && trail.enabled;

        public void EnableTrail()
        {
            if (trail != null)
                trail.enabled = true;
        }

        public void DisableTrail()
        {
            if (trail != null)
            {
                trail.enabled = false;
                trail.Clear(); // drop what was drawn
            }
        }

        private void Update()
        {
            // Pinned before commands run, so the trail follows where the robot was at the start of
            // the frame.
            PinTrace();
            ExecuteNextCommand();
        }

        private void PinTrace()
        {
            if (traceNode == null)
                return;

            // Reapplied every frame so the node stays on the visualise layer even if something
            // changes it.
            VisualiseLayer.Apply(traceNode.gameObject);
            // Identity rotation keeps the trail flat whatever way the robot faces; the lift keeps
            // it above the floor.
            traceNode.SetPositionAndRotation(transform.position + Vector3.up * TraceLift, Quaternion.identity);
        }

        private void ExecuteNextCommand()
        {
            // Snapshots the count, so commands enqueued during Execute wait until the next frame;
            // when paused, nothing runs.
            int max = SimulationPause.SimulationRunning ? commandQueue.Count : 0;

            for (int i = 0; i < max && commandQueue.Count > 0; ++i)
            {
                IRobotCommand command = commandQueue.Dequeue();
                try
                {
                    command.Execute();
                }
                catch (RobotExecutionException)
                {
                    // Command refused. Swallow and continue; listeners are still notified.
                }

                // Refused commands are still recorded and reported, so listeners see every
                // dequeued command.
                executedCommands.Add(command);
                if (executedCommands.Count > MaxExecutedCommandHistory)
                    executedCommands.RemoveRange(0, executedCommands.Count - MaxExecutedCommandHistory);

                OnCommandExecuted?.Invoke(command);
            }
        }

        /// <summary>
        /// Always returns true; it also re-enables the component so Update resumes draining the
        /// queue.
        /// </summary>
        public bool AddCommand(IRobotCommand command)
        {
            commandQueue.Enqueue(command);
            enabled = true;
            return true;
        }

        /// <summary>
        /// Hidden rather than destroyed so Undelete can bring it back; Dispose does the real
        /// teardown.
        /// </summary>
        public override void Delete()
        {
            ClearIdentify();
            if (SelectedRobot == this)
                SelectedRobot = null;

            StopRobot();
            base.gameObject.SetActive(false);
        }

        /// <summary>
        /// With haltMotion false, queued commands and motion stay, but the process, key mask and
        /// own LCD are still dropped.
        /// </summary>
        public void StopRobot(bool haltMotion = true)
        {
            if (haltMotion)
            {
                commandQueue.Clear();
                driveController?.HandleDelete();
            }
            PendingKeyMask = 0;

            // Kill the launched process, if any.
            if (LaunchedProcess != null)
            {
                try
                {
                    if (!LaunchedProcess.HasExited)
                        LaunchedProcess.Kill();
                }
                catch
                {
                    // Process may have just exited on its own — nothing to do.
                }
                LaunchedProcess = null;
            }

            // The shared LCD instance is never destroyed here, only a window owned by this robot.
            if (LCD != null && LCD != LCDCanvasTest.Instance)
            {
                GameObject.Destroy(LCD.gameObject);
                LCD = null;
                // Marked closed by the user so the window isn't reopened on its own.
                LCDClosedByUser = true;
            }
        }

        public override void Undelete()
        {
            gameObject.SetActive(true);
        }

        public override void Dispose()
        {
            if (LCD != null && LCD != LCDCanvasTest.Instance)
                GameObject.Destroy(LCD.gameObject);
            ObjectManager.Instance.DeleteRobot(this);
        }

        public void Select()
        {
            Debug.Log("Clicked robot!");
            SelectedRobot = this;
            Identify();
            ActionToast.Show($"Selected Robot {ActionToast.DisplayName(this)}, ID={id}");
        }

        public override void BeginPlacement()
        {
            base.BeginPlacement();
            if (SelectedRobot == this)
                SelectedRobot = null;
            ClearIdentify(); // the highlight goes when the robot is picked back up
        }

        public override void CompletePlacement()
        {
            base.CompletePlacement();
            SelectedRobot = this;
            // Selecting on completion also outlines the robot and highlights its LCD.
            Identify(); // they wouldn't be placing it if they weren't interested in it
        }

        // ---- identification (outline + LCD highlight) ----

        /// <summary>
        /// Is this robot the one currently identified (outlined)?
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                RobotOutline outline = GetComponent<RobotOutline>();
                return outline != null && RobotOutline.Current == outline;
            }
        }

        public void Identify()
        {
            // Recorded first, so the click that caused this is ignored by RobotSelectionClearer in
            // the same frame.
            LastIdentifyFrame = Time.frameCount;

            // Makes sure the click-away handler exists before any highlight can be shown.
            RobotSelectionClearer.Ensure();

            // Outline — the robot's own meshes drawn in a flat colour over the image.
            // Built once and kept as a component.
            RobotOutline outline = GetComponent<RobotOutline>();
            if (outline == null)
                outline = gameObject.AddComponent<RobotOutline>();

            RobotOutline.ShowOnly(outline, HighlightColor);

            // Highlight the robot's LCD window in the same colour.
            LCDCanvasTest.HighlightOnly(LCD, HighlightColor);
        }

        private void ClearIdentify()
        {
            RobotOutline outline = GetComponent<RobotOutline>();
            if (outline != null)
                outline.Hide();

            // Only clears the LCD highlight if this robot's window is the one lit; another robot's
            // highlight is left alone.
            if (LCD != null && LCD == LCDCanvasTest.HighlightedWindow)
                LCDCanvasTest.ClearHighlight();
        }
        
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            if (isPlaced)
            {
                // A double click also delivers a single click first, so the robot is already
                // selected when the inspector opens.
                if (eventData.clickCount == 2)
                {
                    Identify();
                    RobotInspectorWindow.OpenWindow(this);
                }
                else if (eventData.clickCount == 1)
                {
                    Select();
                }
            }
        }

        protected void SetSimulated(bool kinematic)
        {
            foreach (var item in physics)
                item.ModifyDefaultProperties(kinematic, true);
        }
    }
}
