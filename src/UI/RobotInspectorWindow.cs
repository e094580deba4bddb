/*
 * Keeps one inspector window per robot in a static map. OpenWindow reuses a robot's window if one
 * is recorded, or else instantiates the prefab under the UI manager's window container, records
 * it, initializes it and opens it. Each frame a window closes itself while its robot is inactive,
 * and sweeps out map entries whose robot was destroyed, destroying their windows too.
 */
using System.Collections.Generic;
using EyeSim.Robots;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.UI
{
    public class RobotInspectorWindow : TabbableWindow
    {
        public static readonly Dictionary<Robot, RobotInspectorWindow>
            robotInspectorWindows = new Dictionary<Robot, RobotInspectorWindow>();
        
        private Robot robot;
        private bool initialized;
        
        [Header("Tab content")]
        [SerializeField]
        private SensorTab sensorTab;
        
        [SerializeField]
        private CommandsTab commandTab;
        
        [SerializeField]
        private DebugTab debugTab;

        public static void OpenWindow(Robot robot)
        {
            // Sweeping first stops the entries of destroyed robots from lingering.
            RemoveWindowsOfDestroyedRobots();
            
            if (robotInspectorWindows.TryGetValue(robot, out var robotInspectorWindow))
            {
                robotInspectorWindow.Open();
            }
            else
            {
                robotInspectorWindow = Instantiate(
                    UIManager.Instance.robotInspectorWindowPrefab,
                    UIManager.Instance.windowContainer
                );
                // The robot must be set before Initialize, which hands it to the tabs and the
                // identity badge.
                robotInspectorWindow.robot = robot;
                robotInspectorWindows.Add(robot, robotInspectorWindow);
                robotInspectorWindow.Initialize();
                robotInspectorWindow.Open();
            }
        }
        
        public void Initialize()
        {
            // The body runs once per window, so the tabs are not initialized twice and no second
            // badge is added.
            if (initialized) return;
            initialized = true;

            sensorTab.Initialize(robot);
            commandTab.Initialize(robot);

            // The identity badge titles this window after the robot it inspects.
            gameObject.AddComponent<RobotInspectorIdentity>().Setup(robot);
        }

        protected override void LateUpdate()
        {
            // Unity's overloaded == treats a destroyed robot as null, which catches a robot
            // destroyed while its window is up.
            if (robot == null)
            {
                RemoveWindowsOfDestroyedRobots();
                return;
            }
            
            if (!robot.gameObject.activeInHierarchy)
            {
                Close();
                return;
            }

            base.LateUpdate();
        }

        private static void RemoveWindowsOfDestroyedRobots()
        {
            List<Robot> keysToRemove = new List<Robot>();
            // Keys are gathered first because a Dictionary cannot be changed while it is
            // enumerated; a destroyed robot still works as a key for lookup and removal.
            foreach (var kvp in robotInspectorWindows)
                if (kvp.Key == null)
                    keysToRemove.Add(kvp.Key);
            foreach (Robot key in keysToRemove)
            {
                if (robotInspectorWindows[key] != null)
                {
                    Destroy(robotInspectorWindows[key].gameObject);
                }
                robotInspectorWindows.Remove(key);
            }
        }
    }
}
