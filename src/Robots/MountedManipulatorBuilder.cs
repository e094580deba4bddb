using System.Collections.Generic;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Builds a DH-described arm under a mount transform. Every limb adds four list slots
    /// (prismatic, revolute, two nulls), and the gripper takes the last slot, so a servo index
    /// equals limb × 4 plus the slot.
    /// </summary>
    public static class MountedManipulatorBuilder
    {
        public static ManipulatorDriveController Build(
            GameObject controllerHost,
            Transform mountParent,
            DHParamData[][] allLimbs,
            bool hasGripper,
            GameObject sphereJointPrefab,
            GameObject armComponentPrefab,
            GameObject gripperPrefab,
            GameObject basePrefab)
        {
            if (allLimbs == null || allLimbs.Length == 0)
            {
                Debug.LogError("[MountedManipulatorBuilder] Cannot build manipulator: no DH limbs were parsed.");
                return null;
            }

            // Reuse the manipulator controller already on the host;
            // create one only if the host does not have the controller yet.
            var driveController = controllerHost.GetComponent<ManipulatorDriveController>();
            if (driveController == null)
            {
                driveController = controllerHost.AddComponent<ManipulatorDriveController>();
            }

            var jointList = new List<Component>();
            Transform currentTransform = mountParent;

            if (basePrefab != null)
            {
                Object.Instantiate(basePrefab, currentTransform).name = "BasePlate";
            }

            // Scale from millimeters to Unity meters
            const float SCALE = 0.001f;

            // Human-scale arm that is converted to the active robot size
            const float ReferenceBaseLengthHuman = 50f;
            const float ReferenceBaseRadiusFraction = 0.12f;

            // The reference length uses limb 0's entries 0 and 2. Each limb must have at least
            // four entries, or indexing throws.
            float robotReferenceLength = allLimbs[0][0].Initial + allLimbs[0][2].Initial;
            // Below 1 mm the reference falls back to 50 mm.
            if (robotReferenceLength < 1f) robotReferenceLength = ReferenceBaseLengthHuman;

            // Radius is 12% of the reference length, with a 25 mm floor; for example a 300 mm
            // reference gives 36 mm, or 0.036 m.
            float baseRadius = Mathf.Max(
                robotReferenceLength * ReferenceBaseRadiusFraction,
                25f) * SCALE;

            const float LimbRadiusShrink = 0.9f;

            for (int limbIndex = 0; limbIndex < allLimbs.Length; limbIndex++)
            {
                var limb = allLimbs[limbIndex];

                // The parser gives us a DH chain in Unity basis order
                var x = limb[0];
                var r = limb[1];
                var descent = limb[2];
                var twist = limb[3];

                float h = x.Initial + descent.Initial;
                // The length is the sum of entry 0 and entry 2; if that is under 1 mm it falls
                // back to 50 mm.
                if (h < 1f) h = ReferenceBaseLengthHuman;

                // This limb length on Unity units from the parsed "mm" DH value
                float length = h * SCALE;
                // every next limb slightly shrinks, so the arm tapers toward the gripper
                float radius = baseRadius * Mathf.Pow(LimbRadiusShrink, limbIndex);

                // A joint counts as movable only if its range is non-zero.
                bool hasX = x.RangeLow != 0f || x.RangeHigh != 0f;
                bool hasR = r.RangeLow != 0f || r.RangeHigh != 0f;

                PrismaticComponent prismatic = null;
                GameObject armVisual = null;

                // Each limb gets its own Root object.
                // Keeping the limb hierarchy nested makes the component references read more clearly.
                var root = new GameObject($"Limb{limbIndex}_Root");
                root.transform.SetParent(currentTransform, false);

                // THE PHYSICAL ARM SEGMENT
                // The cylinder is only the visual. We scale it, so raw values are not used as a Unity scale.
                if (length > 0.002f && armComponentPrefab != null)
                {
                    armVisual = Object.Instantiate(armComponentPrefab, root.transform);
                    armVisual.name = $"ArmVisual_Limb{limbIndex}";

                    // The visual starts at 0 and grows upward according
                    // to the static length and the extension from the prismatic joint
                    armVisual.transform.localScale = new Vector3(radius, length, radius);
                    armVisual.transform.localPosition = Vector3.zero;
                }

                // THE TIP HOLDER CALLED JOINT ANCHOR IS SHARED BETWEEN SPHERICAL AND PRISMATIC JOINTS
                // This is the next limb's home, not the renderer for the sphere mesh.
                // The prismatic component also uses it to push the joint up as the arm extends.

                // so its purely a point in the scene returned by x+h. 
                var jointAnchor = new GameObject($"ArmTip_Limb{limbIndex}");
                jointAnchor.transform.SetParent(root.transform, false);
                // This holds the tip position; the prismatic joint raises it as the limb extends.
                jointAnchor.transform.localPosition = new Vector3(0f, length, 0f);

                // NOTE: Armtip empty gameobject overlaps with the JointVisual(sphere object) we spawn at the end

                // PRISMATIC X of the limb
                if (hasX)
                {
                    prismatic = root.AddComponent<PrismaticComponent>();
                    float minExt = x.RangeLow * SCALE;
                    float maxExt = x.RangeHigh * SCALE;
                    prismatic.Initialize(
                        armVisual != null ? armVisual.transform : null,
                        jointAnchor.transform,
                        minExt,
                        maxExt,
                        length,
                        0f);
                }
                // A null is still added so every limb keeps its four-slot stride.
                jointList.Add(prismatic);

                // ---------------------------------------------------------------
                // REVOLUTE ROTATION (R axis — DH theta)
                // DH theta is defined around its local zaxis we rotate around robot Y.
                RevoluteComponent revolute = null;
                if (hasR)
                {
                    revolute = root.AddComponent<RevoluteComponent>();
                    // The range is relative to the initial angle; for example initial 30 with
                    // range -45..45 gives 15..75 degrees.
                    revolute.Initialize(
                        root.transform,
                        Vector3.up,
                        r.Initial + r.RangeLow,
                        r.Initial + r.RangeHigh,
                        r.Initial);
                }
                else if (r.Initial != 0f)
                    root.transform.localRotation = Quaternion.AngleAxis(r.Initial, Vector3.up);
                jointList.Add(revolute);

                // KINEMATIC HAND OFF TO NEXT LIMB 
                jointList.Add(null); // prismatic slot
                jointList.Add(null); // revolute slot

                // JOINT GRIP AXIS
                // DH alpha/twist is applied after X/theta on the tip handoff, around local Z.
                if (twist.Initial != 0f)
                {
                    // The twist is applied on the tip, so later limbs inherit it but this limb
                    // does not turn.
                    jointAnchor.transform.localEulerAngles = new Vector3(0f, 0f, twist.Initial);
                }

                // THE VISUAL SPHERE OBJECT IS RENDERED ON EVERY JOINT (PRISMATIC AND SPHERICAL)
                // Skip limb 0 for spherical for visual aesthetics

                if ((limbIndex > 0 || hasX) && length > 0.002f && sphereJointPrefab != null)
                {
                    var jointVisual = Object.Instantiate(sphereJointPrefab, jointAnchor.transform);
                    jointVisual.name = $"JointVisual_Limb{limbIndex}";
                    float jointScale = radius * 0.9f;
                    jointVisual.transform.localScale = new Vector3(jointScale, jointScale, jointScale);
                }

                currentTransform = jointAnchor.transform;
            }

            GripperComponent gripper = null;
            if (hasGripper && gripperPrefab != null)
            {
                var gripperObj = Object.Instantiate(gripperPrefab, currentTransform);
                gripperObj.name = "Gripper";

                // The gripper scale follows the last limb's tapered radius: 1.7 times base ×
                // 0.9^(n-1).
                float finalRadius = baseRadius * Mathf.Pow(LimbRadiusShrink, allLimbs.Length - 1);
                float gripperScale = finalRadius * 1.7f;

                gripperObj.transform.localScale = new Vector3(
                    gripperScale, gripperScale, gripperScale);

                var gripperBody = gripperObj.GetComponent<Rigidbody>();
                if (gripperBody == null)
                {
                    gripperBody = gripperObj.AddComponent<Rigidbody>();
                }
                gripperBody.isKinematic = true;
                gripperBody.useGravity = false;

                gripper = gripperObj.AddComponent<GripperComponent>();
            }
            // Always adds a slot, null when there is no gripper, so the index layout stays fixed.
            jointList.Add(gripper);

            // Every rigid body under the arm must stay kinematic. A dynamic Rigidbody tied to a moving joint
            // shoves the motor, so the motor cannot hold its angle and the drive wanders off.
            // Kinematic bodies with trigger colliders cause no reaction on the arm.
            MakeMountedArmPhysicsNeutral(mountParent);

            driveController.InitializeJoints(jointList);
            return driveController;
        }

        private static void MakeMountedArmPhysicsNeutral(Transform mountParent)
        {
            // Includes inactive children. Every collider becomes a trigger, which is what lets
            // GripperComponent detect contacts.
            foreach (var body in mountParent.GetComponentsInChildren<Rigidbody>(true))
            {
                body.isKinematic = true;
                body.useGravity = false;
            }

            foreach (var col in mountParent.GetComponentsInChildren<Collider>(true))
            {
                col.isTrigger = true;
            }
        }
    }
}
