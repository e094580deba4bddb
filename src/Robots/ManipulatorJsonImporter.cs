using System.Collections.Generic;
using UnityEngine;
using EyeSim.Robots.Data;

namespace EyeSim.Robots
{
    // Handles building manipulator RobiFiles dynamically at runtime
    public class ManipulatorJsonImporter
    {
        private readonly RobotImporter robotImporter;

        public ManipulatorJsonImporter(RobotImporter robotImporter)
        {
            this.robotImporter = robotImporter;
        }

        public Robot LoadManipulatorDriveRobot(RobiFileDTO robiFileDto)
        {
            GameObject robotObj = new GameObject(robiFileDto.Name);
            robotObj.transform.SetParent(ObjectManager.Instance.ObjectPrefabContainer);
            robotObj.transform.position = Vector3.zero;

            ManipulatorRobot robot = robotObj.AddComponent<ManipulatorRobot>();
            robot.name = robiFileDto.Name;

            // Attach a RadioController to deal with setup command from location server
            robotObj.AddComponent<RadioController>();

            // This robot is designed to be stationary, or we can add drive controllers optionally later if needed.

            if (robiFileDto.Drive is ArticulatedDriveDTO ar && ar.Manipulators.Count > 0)
            {
                // Only the first manipulator is built; any further entries are ignored.
                var rawManip = ar.Manipulators[0];

                // Resources.Load returns null when an asset is missing; the base and gripper are
                // then skipped, while the arm and sphere prefabs are instantiated without a check.
                GameObject sphereJointPrefab = Resources.Load<GameObject>("SphereJoint");
                GameObject armComponentPrefab = Resources.Load<GameObject>("ArmComponent");
                GameObject gripperPrefab = Resources.Load<GameObject>("Gripper");
                GameObject basePrefab = Resources.Load<GameObject>("RobotBase");

                BuildArm(robot, rawManip, basePrefab, armComponentPrefab, sphereJointPrefab, gripperPrefab);

                // Only the successful build sets this and returns the robot; otherwise execution
                // falls through to the error path.
                robot.verticalOffset = 0.01f;
                return robot;
            }

            Debug.LogError("JSON states manipulator, but no manipulator data inside.");
            // The half-built object is removed so no empty robot is left in the scene.
            Object.Destroy(robotObj);
            return null;
        }

        /// <summary>
        /// Builds the articulated arm hierarchically 
        /// </summary>
        private static void BuildArm(ManipulatorRobot robot, ManipulatorDTO data, GameObject basePrefab, GameObject armComponentPrefab, GameObject sphereJointPrefab, GameObject gripperPrefab)
        {
            // Each segment nests under the previous segment's anchor or end point, so moving one
            // joint carries every later segment with it.
            var driveController = robot.gameObject.AddComponent<ManipulatorDriveController>();

            // The joints list is strictly ordered by the hierarchy chain.
            // Servo index maps directly to SDK servo index: index 0 = base, etc.
            List<Component> jointList = new List<Component>();

            Transform currentTransform = robot.transform;

            // Instantiate Base Plate
            if (basePrefab != null) Object.Instantiate(basePrefab, currentTransform).name = "BasePlate";

            // Iterate though the segments sequentially
            foreach (var segmentRaw in data.Segments)
            {
                // Scale from millimeters to Unity meters (0.001f)
                const float SCALE = 0.001f;
                // Segment length and radius are in millimetres; for example 150 mm becomes 0.15 m.
                float length = segmentRaw.Length * SCALE;
                float radius = segmentRaw.Radius * SCALE;

                // 1. Create a Pivot object. This handles the segment's default rotational offset.
                GameObject pivotObj = new GameObject($"Pivot_{segmentRaw.Name}");
                pivotObj.transform.SetParent(currentTransform, false);

                // Apply static rotational offsets if specified in JSON
                if (segmentRaw.Rotation != null)
                {
                    pivotObj.transform.localEulerAngles = new Vector3(segmentRaw.Rotation.X, segmentRaw.Rotation.Y, segmentRaw.Rotation.Z);
                }

                // 2. Generate the Arm component visual
                GameObject armVisual = null;
                // Segments of 2 mm or less get no cylinder, so a joint-only segment has no visual
                // and its prismatic joint has nothing to stretch.
                if (length > 0.002f)
                {
                    armVisual = Object.Instantiate(armComponentPrefab, pivotObj.transform);
                    armVisual.name = $"ArmVisual_{segmentRaw.Name}";

                    // Stretch cylinder along local Y
                    armVisual.transform.localScale = new Vector3(radius, length, radius);
                    // Base sits at the Pivot origin
                    armVisual.transform.localPosition = Vector3.zero;
                }

                // 3. Create Anchor and instantiate joint
                if (segmentRaw.Joint != null)
                {
                    GameObject anchorObj = new GameObject($"JointAnchor_{segmentRaw.Name}");
                    anchorObj.transform.SetParent(pivotObj.transform, false);

                    // Move the anchor to the top of the arm segment
                    anchorObj.transform.localPosition = new Vector3(0f, length, 0f);

                    // Spawn the generic sphere joint visual underneath the anchor
                    if (length > 0.002f)
                    {
                        var jointVisual = Object.Instantiate(sphereJointPrefab, anchorObj.transform);
                        jointVisual.name = $"JointVisual_{segmentRaw.Name}";

                        // Scale the joint visual to cleanly wrap around the cylinder
                        float jointScale = radius * 1.5f;
                        jointVisual.transform.localScale = new Vector3(jointScale, jointScale, jointScale);
                    }

                    // Apply Math Components
                    if (segmentRaw.Joint is RevoluteJointDTO rj)
                    {
                        var revCmp = anchorObj.AddComponent<RevoluteComponent>();

                        // Determine rotational constraint axis based on JSON min/max values
                        Vector3 axis = Vector3.right;
                        float minDeg = rj.MinAngles.X;
                        float maxDeg = rj.MaxAngles.X;
                        float initDeg = rj.InitialAngles.X;

                        if (rj.MaxAngles.Y != 0 || rj.MinAngles.Y != 0)
                        {
                            axis = Vector3.up;
                            minDeg = rj.MinAngles.Y; maxDeg = rj.MaxAngles.Y; initDeg = rj.InitialAngles.Y;
                        }
                        else if (rj.MaxAngles.Z != 0 || rj.MinAngles.Z != 0)
                        {
                            axis = Vector3.forward;
                            minDeg = rj.MinAngles.Z; maxDeg = rj.MaxAngles.Z; initDeg = rj.InitialAngles.Z;
                        }

                        revCmp.Initialize(anchorObj.transform, axis, minDeg, maxDeg, initDeg);
                        // Only revolute and prismatic joints get list entries, so servo indices
                        // skip joint-less segments.
                        jointList.Add(revCmp);
                    }
                    else if (segmentRaw.Joint is PrismaticJointDTO pj)
                    {
                        var prismCmp = anchorObj.AddComponent<PrismaticComponent>();

                        // Convert from millimeters to meters
                        float minExt = pj.MinExtension * SCALE;
                        float maxExt = pj.MaxExtension * SCALE;
                        float initExt = pj.InitialExtension * SCALE;

                        prismCmp.Initialize(armVisual != null ? armVisual.transform : null, anchorObj.transform, minExt, maxExt, length, initExt);
                        jointList.Add(prismCmp);
                    }

                    // The parent transform for the next generation segment is the anchor
                    currentTransform = anchorObj.transform;
                }
                else
                {
                    // If no joint, create a simple end-point transform for the gripper/children to attach to
                    GameObject endPointObj = new GameObject($"EndPoint_{segmentRaw.Name}");
                    endPointObj.transform.SetParent(pivotObj.transform, false);
                    endPointObj.transform.localPosition = new Vector3(0f, length, 0f);
                    currentTransform = endPointObj.transform;
                }
            }

            // Instantiate Gripper
            if (data.Gripper != null && gripperPrefab != null)
            {
                var gripObj = Object.Instantiate(gripperPrefab, currentTransform);
                gripObj.name = $"Gripper_{data.Gripper.Name}";
                // Fixed gripper scale, independent of the segment radius.
                gripObj.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);

                // Trigger colliders and a kinematic body let the gripper sense and hold what it
                // touches; it takes the servo after the joints.
                foreach (Collider col in gripObj.GetComponentsInChildren<Collider>(true))
                    col.isTrigger = true;
                Rigidbody rb = gripObj.GetComponent<Rigidbody>();
                if (rb == null) rb = gripObj.AddComponent<Rigidbody>();
                rb.isKinematic = true;
                jointList.Add(gripObj.AddComponent<GripperComponent>());
            }
            // This runs after the whole chain is built, so the controller never sees a partial
            // list.
            driveController.InitializeJoints(jointList);
        }
    }
}
