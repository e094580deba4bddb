using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using EyeSim.UI;

namespace EyeSim.Robots
{
    /// <summary>
    /// Screen-wide "clicking away deselects" for the identify highlight. A click on the outlined robot
    /// (its meshes, its inspector or its LCD panel) keeps it; a click on a DIFFERENT robot's LCD selects
    /// that robot; anything else hides the highlight.
    /// </summary>
    internal class RobotSelectionClearer : MonoBehaviour
    {
        private static RobotSelectionClearer instance;

        // Created on first use.
        public static void Ensure()
        {
            if (instance != null)
                return;
            instance = new GameObject("RobotSelectionClearer") { hideFlags = HideFlags.HideInHierarchy }
                .AddComponent<RobotSelectionClearer>();
        }

        // LateUpdate, not Update: a click's own Identify() has already run this frame by then.
        private void LateUpdate()
        {
            Mouse mouse = Mouse.current;
            if (mouse == null || !mouse.leftButton.wasPressedThisFrame)
                return;

            // Never consume our own identification click.
            if (Robot.LastIdentifyFrame == Time.frameCount)
                return;

            if (ClickedHighlightedRobotOrItsUI(mouse.position.ReadValue(), out Robot lcdOwner))
                return;

            if (lcdOwner != null)
            {
                // A different robot's own LCD took the click: that robot takes over the highlight.
                if (Robot.SelectedRobot == lcdOwner)
                {
                    lcdOwner.Identify();
                    return;
                }
                lcdOwner.Select();
                return;
            }

            RobotOutline.ClearAll();
            LCDCanvasTest.ClearHighlight();
        }

        /// <summary>
        /// True — keep the identify highlight (the click hit our robot, its inspector or its own LCD).
        /// False with a non-null owner — the click hit another robot's LCD. False with null — plain
        /// deselect.
        /// </summary>
        private static bool ClickedHighlightedRobotOrItsUI(Vector2 screenPosition, out Robot lcdOwner)
        {
            lcdOwner = null;

            // Without an EventSystem nothing can be hit, so any click deselects.
            if (UnityEngine.EventSystems.EventSystem.current == null)
                return false;

            RobotOutline currentOutline = RobotOutline.Current;
            Robot myRobot = currentOutline != null ? currentOutline.GetComponent<Robot>() : null;

            var pointerData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current)
            {
                position = screenPosition,
            };
            var results = new System.Collections.Generic.List<RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

            foreach (var result in results)
            {
                if (result.gameObject == null)
                    continue;

                // A hit on our own robot keeps it.
                if (myRobot != null && result.gameObject.GetComponentInParent<Robot>() == myRobot)
                    return true;

                // So does a hit on our robot's inspector.
                var inspector = result.gameObject.GetComponentInParent<EyeSim.UI.RobotInspectorIdentity>();
                if (myRobot != null && inspector != null && inspector.Robot == myRobot)
                    return true;

                // A hit on our robot's own LCD panel keeps it too.
                if (myRobot != null)
                {
                    var lcdForCheck = result.gameObject.GetComponentInParent<LCDCanvasTest>();
                    // LCDs are matched by instance ID here, but the handover below uses the Owner
                    // reference.
                    if (lcdForCheck != null && lcdForCheck.OwnerId == myRobot.GetInstanceID())
                        return true;
                }

                // ANOTHER robot's panel: remember the first such owner so the click can be handed over.
                var lcd = result.gameObject.GetComponentInParent<LCDCanvasTest>();
                // Only the first owner counts, but scanning continues: a later hit on our own
                // robot still keeps the highlight.
                if (lcdOwner == null && lcd != null && lcd.Owner != null)
                    lcdOwner = lcd.Owner;
            }

            return false;
        }
    }
}
