using System;
using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    // Controller component for manipulator-only robots
    [AddComponentMenu("EyeSim/Controllers/Manipulator Drive Controller")]
    public class ManipulatorDriveController : MonoBehaviour, IServo
    {
        // Stores the list of generated joint components
        [SerializeField] private List<Component> joints = new List<Component>();

        /// <summary>
        /// The list is used as is; its index order is the servo numbering.
        /// </summary>
        public void InitializeJoints(List<Component> generatedJoints)
        {
            joints = generatedJoints;
        }

        // Servo index is the position in the joint list (0 = base, increments outward)
        public void SetServoPosition(int servo, int value)
        {
            // Out-of-range servo indices are ignored silently.
            if (servo < 0 || servo >= joints.Count) return;

            Component targetJoint = joints[servo];
            // Null slots are placeholders in the mounted layout and take no command.
            if (targetJoint == null) return;

            // Value is a 0..255 command; for the gripper anything above 127 closes and 127 or
            // below opens.
            if (targetJoint is RevoluteComponent revolute) revolute.SetPosition(value);
            else if (targetJoint is PrismaticComponent prismatic) prismatic.SetPosition(value);
            else if (targetJoint is GripperComponent gripper) gripper.ToggleGrip(value > 127);
        }

        // Raw continuous angle setter for CLI ArmSet command
        // Revolute: value is degrees. Prismatic: value is meters (extension).
        public void SetServoAngle(int servo, float angle)
        {
            if (servo < 0 || servo >= joints.Count) return;

            Component targetJoint = joints[servo];
            if (targetJoint == null) return;

            if (targetJoint is RevoluteComponent revolute)
                revolute.SetAngle(angle);
            else if (targetJoint is PrismaticComponent prismatic)
                prismatic.SetExtension(angle);
            // gripper ignores this; its open/close is bool-based via the CLI open/close command
        }

        /// <summary>
        /// Only revolute joints take a new range; other joint types ignore this. The new limits
        /// apply to the next SetPosition, not to the current target.
        /// </summary>
        public void SetServoRange(int servo, float minAngle, float maxAngle)
        {
            if (servo < 0 || servo >= joints.Count) return;

            Component targetJoint = joints[servo];
            if (targetJoint == null) return;

            if (targetJoint is RevoluteComponent revolute)
            {
                revolute.minAngle = minAngle;
                revolute.maxAngle = maxAngle;
            }
        }
    }
}
