/*
 * Builds simulator robots as Unity GameObject hierarchies from robot description files. Import
 * picks JSON or text loading from the file extension. Text loading reads the drive keyword and
 * hands the parser to one of the nested per-drive importers. Each of these creates a root object
 * under the object manager's prefab container, adds its controller and robot components, then
 * calls back into the shared setters here for model, name, mass, colliders and sensors. Mount
 * positions from the file are divided by 1000 and their y and z are swapped, so the file's
 * forward/up become Unity's z/y. Optional sections mostly treat a KeyNotFoundException from the
 * parser as an absent section.
 */
using System;
using System.Collections.Generic;
using Dummiesman;
using EyeSim.Import;
using EyeSim.Logging;
using EyeSim.Robots.Data;
using EyeSim.Utils;
using EyeSim.Utils.Extensions;
using UnityEngine;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim.Robots
{
    /// <summary>
    /// The shared setters here are called by the nested drive importers through the instance passed
    /// to their constructors; each nested class adds only its drive-specific steps.
    /// </summary>
    public class RobotImporter : ObjectImporter<Robot>
    {
        /// <summary>
        /// Creates a child "PSD" GameObject, attaches a PSDController to the robot,
        /// then sets up the PSD sensor GameObjects and registers them with the controller.
        /// </summary>
        public bool SetPSDWithController(Robot robot, FileParser parser)
        {
            // A missing PSD section is handled two ways: a null or empty list returns early, and a
            // KeyNotFoundException from the lookup is caught. Both report success with nothing
            // added. Other exceptions, such as a FormatException from a bad number, are not caught
            // and propagate to the drive importer.
            try
            {
                List<Arguments> psdArgList = parser.GetArgumentsList("psd");
                if (psdArgList == null || psdArgList.Count == 0)
                    return true;

                // The root sits at the robot origin on the robot's layer, and every sensor below
                // is parented to it.
                GameObject psdRoot = new GameObject("PSD");
                psdRoot.transform.SetParent(robot.transform);
                psdRoot.transform.localPosition = Vector3.zero;
                psdRoot.layer = robot.gameObject.layer;

                // One controller is added per call, and every sensor line is registered with it
                // together with its group number.
                var controller = robot.gameObject.AddComponent<PSDController>();

                foreach (Arguments psdArgs in psdArgList)
                {
                    // Values[0] is the keyword, so a line reads: psd group name x y z tilt pan
                    // roll. With fewer than nine values an IndexOutOfRangeException is thrown,
                    // which is not caught here.
                    int groupNum = int.Parse(psdArgs.Values[1]);
                    string name = psdArgs.Values[2];

                    GameObject sensorObj = new GameObject(name);
                    sensorObj.transform.SetParent(psdRoot.transform);
                    sensorObj.layer = robot.gameObject.layer;

                    // psd mount_x mount_y mount_z tilt pan roll
                    float tx = float.Parse(psdArgs.Values[3]) / 1000f; // right
                    float ty = float.Parse(psdArgs.Values[4]) / 1000f; // forward
                    float tz = float.Parse(psdArgs.Values[5]) / 1000f; // up
                    float tilt = float.Parse(psdArgs.Values[6]);
                    float pan = float.Parse(psdArgs.Values[7]);
                    float roll = float.Parse(psdArgs.Values[8]);

                    // File y (forward) goes to Unity z and file z (up) goes to Unity y. For
                    // example, a mount of 50 100 30 gives localPosition (0.05, 0.03, 0.1).
                    sensorObj.transform.localPosition = new Vector3(tx, tz, ty);
                    // Quaternion.Euler takes X, Y, Z angles, so tilt turns about the sensor's X
                    // axis, roll about Unity's up axis and pan about Z.
                    sensorObj.transform.localRotation = Quaternion.Euler(tilt, roll, pan);

                    PSDComponent psd = sensorObj.AddComponent<PSDComponent>();
                    psd.Name = name;
                    // Every sensor built here gets a maxRange of 10, whatever the file says; the
                    // legacy SetPSD uses 2000 instead.
                    psd.maxRange = 10f;

                    // Add the visualization child object.
                    AttachVisualizationLine(psd, sensorObj);

                    // The sensor is registered only after it is fully positioned and its
                    // visualization is attached.
                    controller.AddSensor(psd, groupNum);
                }
                return true;
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return true;
            }
        }

        /// <summary>
        /// Creates a LidarController child with a horizontal rotating lidar.
        /// Falls back gracefully if no lidar is defined in the robot file.
        /// </summary>
        public bool SetLidarWithController(Robot robot, FileParser parser)
        {
            // All values are parsed before any GameObject exists, so a malformed line fails
            // without leaving a partial lidar behind.
            try
            {
                // The line layout after the keyword is x y z tilt pan roll angRange tiltAngle
                // numPoints, nine values in all.
                Arguments args = parser.GetArguments("lidar");
                // Format: lidar mount_x mount_y mount_z tilt pan roll angRange tiltAngle numPoints
                float x    = float.Parse(args.Values[1]) / 1000f;
                float y    = float.Parse(args.Values[2]) / 1000f;
                float z    = float.Parse(args.Values[3]) / 1000f;
                float tilt = float.Parse(args.Values[4]);
                float pan  = float.Parse(args.Values[5]);
                float roll = float.Parse(args.Values[6]);
                int angRange = int.Parse(args.Values[7]);
                int tiltAngle = int.Parse(args.Values[8]);
                int numPoints = int.Parse(args.Values[9]);

                GameObject lidarObj = new GameObject("Lidar");
                lidarObj.transform.SetParent(robot.transform);
                // This uses the same axis swap and divide-by-1000 as the PSD mounts: file y
                // becomes Unity z and file z becomes Unity y.
                lidarObj.transform.localPosition = new Vector3(x, z, y);
                lidarObj.transform.localRotation = Quaternion.Euler(tilt, roll, pan);
                lidarObj.layer = robot.gameObject.layer;

                LidarController lidar = lidarObj.AddComponent<LidarController>();
                // The argument order here is angRange, numPoints, tiltAngle, which differs from
                // the order in the file.
                lidar.ConfigureLidar(angRange, numPoints, tiltAngle);
                Debug.Log($"[RobotImporter] Lidar created: angRange={angRange}° points={numPoints} tilt={tiltAngle}°");
                return true;
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return true; // lidar is optional
            }
            catch (System.Exception e)
            {
                // Any other failure is logged and reported as false. The importers in this file
                // ignore that return value, so the robot still loads, just without a working
                // lidar.
                Debug.LogError($"[RobotImporter] SetLidarWithController failed: {e}");
                return false;
            }
        }

        /// <summary>
        /// Creates a CameraServo GameObject (with ServoComponent) and a Camera child
        /// (with CameraComponent). Wires CameraComponent into CameraController.
        /// </summary>
        public bool SetCameraWithController(Robot robot, FileParser parser)
        {
            // Only a missing camera key counts as optional; a parse error in the camera line is
            // not caught and propagates to the drive importer.
            try
            {
                Arguments args = parser.GetArguments("camera");
                float x    = float.Parse(args.Values[1]) / 1000f;
                float y    = float.Parse(args.Values[2]) / 1000f;
                float z    = float.Parse(args.Values[3]) / 1000f;
                // Values[4] and Values[5] are not read. The field of view comes from Values[6] and
                // Values[7] when present, each defaulting to 90. For example, "camera 0 50 120 0 0
                // 60" has seven tokens and yields hfov 60, vfov 90.
                float hfov = args.Length > 6 ? float.Parse(args.Values[6]) : 90f;
                float vfov = args.Length > 7 ? float.Parse(args.Values[7]) : 90f;

                // CameraServo: holds ServoComponent; sits on top of the robot
                GameObject servoObj = new GameObject("CameraServo");
                servoObj.transform.SetParent(robot.transform);
                // The servo takes the mount position but no rotation from the file, so the
                // camera's aim comes only from the servo.
                servoObj.transform.localPosition = new Vector3(x, z, y);
                servoObj.transform.localRotation = Quaternion.identity;

                ServoComponent servo = servoObj.AddComponent<ServoComponent>();
                // The servo range is fixed at -90 to 90 regardless of the file.
                servo.SetRange(-90f, 90f);

                // Camera child of the servo
                GameObject camObj = new GameObject("Camera");
                // The camera sits at the servo origin with identity rotation, so turning the servo
                // turns the camera about the mount point.
                camObj.transform.SetParent(servoObj.transform);
                camObj.transform.localPosition = Vector3.zero;
                camObj.transform.localRotation = Quaternion.identity;

                CameraComponent cam = camObj.AddComponent<CameraComponent>();

                // The controller lives on the robot root rather than on the camera object, and is
                // handed this camera.
                CameraController cameraCtrl = robot.gameObject.AddComponent<CameraController>();
                cameraCtrl.AddCamera(cam);

                cam.onResolutionChanged += (w, h) =>
                {
                };

                // The field of view is handed over as pending rather than applied directly here.
                cam.SetPendingFOV(hfov, vfov);
                return true;
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return true; // camera sensor is optional
            }
        }

        /// <summary>
        /// Instantiates the PSDVisualization prefab as an inactive child of the PSD sensor.
        /// </summary>
        public static void AttachVisualizationLine(PSDComponent psd, GameObject psdObj)
        {
            // Resources.Load returns null when no prefab of that name exists under a Resources
            // folder. In that case the sensor is kept, only without a visual.
            GameObject prefab = Resources.Load<GameObject>("PSDVisualization");
            if (prefab == null)
            {
                Debug.LogWarning("[RobotImporter] PSDVisualization prefab not found in Resources/ — PSD visualization disabled. " +
                                 "Run EyeSim > Create PSD Visualization Prefab.");
                return;
            }

            // The copy is a child of the sensor at its origin with no extra rotation, so it points
            // wherever the sensor points.
            GameObject viz = UnityEngine.Object.Instantiate(prefab, psdObj.transform);
            viz.name = "Visualization";
            viz.transform.localPosition = Vector3.zero;
            viz.transform.localRotation = Quaternion.identity;
            viz.layer = psdObj.layer;
            // The copy starts inactive, and nothing in this method turns it on.
            viz.SetActive(false);
        }

        /// <summary>
        /// The robot file format configuration is passed to the base importer along with the path.
        /// </summary>
        public RobotImporter(string path) : base(path, FileFormatConfig.RobotConfig)
        {
        }

        /// <summary>
        /// The path argument is not used; loading works from the parser field.
        /// </summary>
        public override Robot LoadObject(string path)
        {
            return LoadTextRobot();
        }

        /// <summary>
        /// Robot importer factory method. Accepts both text robot files and .json files.
        /// Dispatches to JSON path for .json, text path otherwise.
        /// </summary>
        public static Robot Import(string path)
        {
            // The extension check ignores case, so ".JSON" also takes the JSON route. Every other
            // path is read as a text robot file.
            if (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                return LoadJsonRobot(path);
            }
            var importer = new RobotImporter(path);
            return importer.LoadObject(path);
        }

        private static Robot LoadJsonRobot(string path)
        {
            // The drive type is compared in lower case, so "Manipulator" and "ARTICULATED" both
            // match. Any other type logs an error and returns null rather than throwing.
            RobiFileDTO dto = RobiFileLoader.LoadRobiFromFile(path);
            string driveType = dto.Drive.Type.ToLower();

            if (driveType == "manipulator" || driveType == "articulated")
            {
                var importer = new ManipulatorJsonImporter(null);
                return importer.LoadManipulatorDriveRobot(dto);
            }

            Debug.LogError("JSON Drive type '" + dto.Drive.Type + "' is not supported yet.");
            return null;
        }

        private Robot LoadTextRobot()
        {
            try
            {
                // Upper-casing makes the drive name case-insensitive. Values[1] is the first token
                // after "drive".
                string driveType = parser.GetArguments("drive").Values[1].ToUpper();
                switch (driveType)
                {
                    case "THRUSTER_DRIVE":
                        return new ThrusterDriveRobotImporter(this).LoadThrusterDriveRobot(parser);
                    case "DIFFERENTIAL_DRIVE":
                        return new DifferentialDriveRobotImporter(this).LoadDiffDriveRobot(parser);
                    case "ACKERMANN_DRIVE":
                        return new AckermannDriveRobotImporter(this).LoadAckermannRobot(parser);
                    case "DIFFERENTIAL_MANIPULATOR_DRIVE":
                        // Diff drive chassis + articulated arm on top
                        Robot diffManipRobot = new DifferentialDriveRobotImporter(this).LoadDiffDriveRobot(parser);
                        try
                        {
                            new ManipulatorTextImporter(this).AttachManipulatorToRobot(diffManipRobot, parser);
                        }
                        catch (Exception)
                        {
                            // The chassis without its arm is removed, so a failed import leaves no
                            // template.
                            UnityEngine.Object.Destroy(diffManipRobot.gameObject);
                            throw;
                        }
                        return diffManipRobot;
                    case "MANIPULATOR_DRIVE":
                        return new ManipulatorTextImporter(this).LoadManipulatorRobot(parser);
                    default:
                        // Unknown drive type — fall back to differential drive
                        break;
                }
            }
            catch (KeyNotFoundException) when (!parser.HasKeyword("drive"))
            {
                // No drive argument — fall back to differential drive. A line missing further in
                // fails the import.
            }

            // Fallback: differential drive
            var fallbackImporter = new DifferentialDriveRobotImporter(this);
            // This is reached in two cases: the drive name matched no case, or the file has no
            // drive keyword. The exception filter only swallows the KeyNotFoundException when no
            // drive line exists, so a missing key inside a sub-importer still propagates.
            return fallbackImporter.LoadDiffDriveRobot(parser);
        }

        /// <summary>
        /// Legacy PSD setter without a controller. New robots should call SetPSDWithController.
        /// </summary>
        public bool SetPSD(Robot robot, FileParser parser)
        {
            // The root is created before the PSD lookup, so a file with no psd lines still gets an
            // empty, unnamed child.
            GameObject psdRoot = new GameObject();
            psdRoot.transform.SetParent(robot.transform);
            try
            {
                // A missing key is caught below and reported as success.
                foreach (Arguments psdArgs in parser.GetArgumentsList("psd"))
                {
                    GameObject sensorObj = new GameObject();
                    sensorObj.transform.SetParent(psdRoot.transform);
                    PSDComponent psd = sensorObj.AddComponent<PSDComponent>();
                    psd.Name = psdArgs.Values[2];
                    // The range here is 2000, against 10 in SetPSDWithController.
                    psd.maxRange = 2000f;
                    psd.gameObject.name = psdArgs.Values[2];

                    // Both triples must parse through Parse.TryScaledVector3 for the pose to be
                    // applied. Otherwise the sensor keeps the pose it had when it was created.
                    if (Parse.TryScaledVector3(psdArgs.Values.Slice(3, 6), out Vector3 position)
                        && Parse.TryScaledVector3(psdArgs.Values.Slice(6, 9), out Vector3 rotation))
                    {
                        // SetPositionAndRotation sets the world-space pose. The vector components
                        // are used as given, without the y/z swap that SetPSDWithController
                        // applies.
                        psd.gameObject.transform.SetPositionAndRotation(position, Quaternion.Euler(rotation));
                    }
                }
                return true;
            }
            catch (KeyNotFoundException)
            {
                return true;
            }
        }

        /// <summary>
        /// Loads an OBJ wheel model from the given path.
        /// </summary>
        public GameObject GetWheel(string path)
        {
            // A new OBJLoader is created for each call, and the GameObject its Load produces is
            // returned.
            return new OBJLoader().Load(path);
        }

        // -------------------------------------------------------------------------
        // AckermannDriveRobotImporter
        // -------------------------------------------------------------------------

        private class AckermannDriveRobotImporter
        {
            /// <summary>
            /// This holds the outer importer so the shared setters and error helpers can be
            /// reached.
            /// </summary>
            private readonly RobotImporter robotImporter;

            public AckermannDriveRobotImporter(RobotImporter robotImporter)
            {
                this.robotImporter = robotImporter;
            }

            public Robot LoadAckermannRobot(FileParser parser)
            {
                // The root is parented under the object manager's prefab container. On
                // ObjectImportFailedException it is destroyed and the exception is rethrown.
                GameObject robotGameObject = new GameObject();
                robotGameObject.transform.SetParent(Singleton<ObjectManager>.Instance.ObjectPrefabContainer);

                // Components are added before any file data is read, so the setters below find
                // them on the root.
                AckermannDriveController controller = robotGameObject.AddComponent<AckermannDriveController>();
                AckermannRobot robot = robotGameObject.AddComponent<AckermannRobot>();
                robotGameObject.AddComponent<RadioController>();

                try
                {
                    // The Rigidbody is looked up only after model, name and mass are set, and its
                    // tuning is skipped if none exists. The wheels are built before SetColliders
                    // and the sensors, so the floor check below sees every collider.
                    robotImporter.SetModel(robot, parser);
                    robotImporter.SetName(robot, parser);
                    robotImporter.SetMass(robot, parser);

                    // COM must be at (0, -0.05, 0) so the wheels/frame don't tip the kart backward.
                    Rigidbody rb = robot.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        rb.centerOfMass = new Vector3(0f, -0.05f, 0f);
                        // Freeze non-yaw rotation so the kart stays upright.
                        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                    }

                    // Wheels are added as children of the controller's transform.
                    float wheelBottom = ConfigureDrive(controller, parser);
                    // ConfigureDrive returns the lowest wheel bottom as a local height, usually
                    // negative, so negating it gives the lift. For example, a bottom of -0.02
                    // gives verticalOffset 0.02.
                    robot.verticalOffset = -wheelBottom;

                    robotImporter.SetColliders(robot, parser, false);
                    robotImporter.SetPSDWithController(robot, parser);
                    robotImporter.SetLidarWithController(robot, parser);
                    robotImporter.SetCameraWithController(robot, parser);

                    // Ensure wheels never poke through the floor and assign the Vehicle layer.
                    float lowestLocalPoint = 0f;
                    // Only collider bottoms below the root origin count, because lowestLocalPoint
                    // starts at 0.
                    foreach (Collider col in robot.GetComponentsInChildren<Collider>())
                    {
                        float colLocalBottom = robot.transform.InverseTransformPoint(col.bounds.center).y - col.bounds.extents.y;
                        if (colLocalBottom < lowestLocalPoint)
                            lowestLocalPoint = colLocalBottom;
                    }
                    // The offset is only ever raised. With a wheel lift of 0.02 and a collider
                    // reaching down to -0.04, verticalOffset becomes 0.04.
                    if (-lowestLocalPoint > robot.verticalOffset)
                        robot.verticalOffset = -lowestLocalPoint;

                    int vehicleLayer = LayerMask.NameToLayer("Vehicle");
                    // Passing true includes inactive children such as the PSD visualizations, so
                    // the whole hierarchy ends up on one layer. This overwrites the layers the
                    // setters copied from the root.
                    foreach (Transform t in robot.GetComponentsInChildren<Transform>(true))
                    {
                        t.gameObject.layer = vehicleLayer;
                    }
                }
                catch (ObjectImportFailedException)
                {
                    // Only ObjectImportFailedException triggers this cleanup. Other exception
                    // types leave the partly built robot under the prefab container.
                    UnityEngine.Object.Destroy(robot.gameObject);
                    throw;
                }

                return robot;
            }

            /// <summary>
            /// Parses axel + wheel commands from the .rt file, adds four wheel colliders under a
            /// "Wheels" child and configures the drive controller.
            /// Returns the lowest wheel bottom relative to the robot origin.
            /// </summary>
            private float ConfigureDrive(AckermannDriveController controller, FileParser parser)
            {
                // When lines are missing, defaults apply: axle heights and positions 0, diameters
                // 0.5, side offsets 0.3, maxRPM 360, maxAccel 1000.
                float driveAxisZ = 0f;
                float turnAxisZ = 0f;
                float driveAxisY = 0f;
                float turnAxisY = 0f;
                bool hasDrive = false;
                bool hasTurn = false;

                // Parse axel lines to extract axle heights and positions
                if (parser.TryGetListArguments("axel", out List<Arguments> axelArgs))
                {
                    foreach (Arguments axle in axelArgs)
                    {
                        // Lines with fewer than four values, or with unparsable numbers, are
                        // skipped. Values[2] is the height and Values[3] the forward position, and
                        // among axles of one type the last valid line wins.
                        if (axle.Values.Length < 4) continue;
                        if (!Parse.TryScaledFloat(axle.Values[2], out float y)) continue;
                        if (!Parse.TryScaledFloat(axle.Values[3], out float z)) continue;

                        switch (axle.Values[1].ToLower())
                        {
                            case "drive":
                                driveAxisZ = z;
                                driveAxisY = y;
                                hasDrive = true;
                                break;
                            case "turn":
                                turnAxisZ = z;
                                turnAxisY = y;
                                hasTurn = true;
                                break;
                        }
                    }
                }

                // The wheelbase is the forward distance between the two axles. For example, drive
                // at -0.1 and turn at 0.15 give 0.25. If either axle is missing, it falls back to
                // 2.
                float wheelbase = hasDrive && hasTurn ? Mathf.Abs(turnAxisZ - driveAxisZ) : 2f;

                // Parse wheel lines (last wheel line wins for each type)
                float driveDiameter = 0.5f;
                float driveOffset = 0.3f;
                float maxRPM = 360f;
                float turnDiameter = 0.5f;
                float turnOffset = 0.3f;
                int maxAccel = 1000;

                if (parser.TryGetListArguments("wheel", out List<Arguments> wheelArgs))
                {
                    foreach (Arguments w in wheelArgs)
                    {
                        // A wheel line needs six values: type, diameter, max RPM, max acceleration
                        // and side offset after the keyword. The TryScaledFloat results are not
                        // checked, so a bad size or offset takes whatever value the call writes
                        // out.
                        if (w.Values.Length < 6) continue;
                        string wType = w.Values[1].ToLower();
                        Parse.TryScaledFloat(w.Values[2], out float wSize);
                        Parse.TryScaledFloat(w.Values[5], out float wOffset);

                        if (wType == "drive")
                        {
                            driveDiameter = wSize;
                            driveOffset = wOffset;
                            // maxRPM and maxAccel come only from drive wheels; turn wheels
                            // contribute only a diameter and an offset.
                            Parse.TryFloat(w.Values[3], out maxRPM);
                            Parse.TryInt(w.Values[4], out maxAccel);
                        }
                        else if (wType == "turn") { turnDiameter = wSize; turnOffset = wOffset; }
                    }
                }

                // The wheels hang under the controller's transform, which is the robot root
                // because the controller was added there.
                GameObject wheelParent = new GameObject("Wheels");
                wheelParent.transform.SetParent(controller.transform);
                wheelParent.transform.localPosition = Vector3.zero;
                wheelParent.transform.localRotation = Quaternion.identity;

                // Zero friction with the Minimum combine mode makes every contact with these
                // colliders frictionless, since Minimum takes the lower of the two materials'
                // values.
                PhysicsMaterial slick = new PhysicsMaterial("WheelSlick")
                {
                    dynamicFriction = 0f, staticFriction = 0f, bounciness = 0f,
                    frictionCombine = PhysicsMaterialCombine.Minimum,
                    bounceCombine = PhysicsMaterialCombine.Minimum
                };

                // Collider radius = diameter / 2
                AddWheelCollider(wheelParent.transform, new Vector3(-turnOffset, turnAxisY, turnAxisZ), turnDiameter / 2f, slick);
                // Each axle gets a left sphere at -offset and a right one at +offset, at its own
                // height and forward position. The turn pair is added first, then the drive pair.
                AddWheelCollider(wheelParent.transform, new Vector3(turnOffset, turnAxisY, turnAxisZ), turnDiameter / 2f, slick);
                AddWheelCollider(wheelParent.transform, new Vector3(-driveOffset, driveAxisY, driveAxisZ), driveDiameter / 2f, slick);
                AddWheelCollider(wheelParent.transform, new Vector3(driveOffset, driveAxisY, driveAxisZ), driveDiameter / 2f, slick);

                // maxLinVel = maxRPM / 360 × π × diameter. With the defaults of 360 and 0.5, that
                // is π × 0.5 ≈ 1.571.
                float maxLinVel = maxRPM / 360f * Mathf.PI * driveDiameter;

                // The steering limit is fixed at 45 and passed after the wheelbase and the speed.
                controller.Configure(wheelbase, maxLinVel, 45f, driveDiameter, maxAccel);

                // Example: a turn axle at height 0.05 with diameter 0.1 gives 0, and a drive axle
                // at 0.06 with diameter 0.16 gives -0.02, so -0.02 is returned.
                return Mathf.Min(turnAxisY - turnDiameter / 2f, driveAxisY - driveDiameter / 2f);
            }

            private static void AddWheelCollider(Transform parent, Vector3 localPos, float radius, PhysicsMaterial mat)
            {
                // Each wheel is only a sphere collider with the given material; no Rigidbody or
                // joint is added here.
                GameObject go = new GameObject("WheelCollider");
                go.transform.SetParent(parent);
                go.transform.localPosition = localPos;
                go.transform.localRotation = Quaternion.identity;
                SphereCollider col = go.AddComponent<SphereCollider>();
                col.radius = radius;
                col.material = mat;
            }
        }

        // -------------------------------------------------------------------------
        // DifferentialDriveRobotImporter
        // -------------------------------------------------------------------------

        private class DifferentialDriveRobotImporter
        {
            /// <summary>
            /// This holds the outer importer so the shared setters, RaiseError and GetWheel can be
            /// reached.
            /// </summary>
            private readonly RobotImporter robotImporter;

            public DifferentialDriveRobotImporter(RobotImporter robotImporter)
            {
                this.robotImporter = robotImporter;
            }

            public Robot LoadDiffDriveRobot(FileParser parser)
            {
                // The construction and layering steps match the Ackermann importer, but the catch
                // below takes every exception type, destroys the root and rethrows.
                GameObject robotGameObject = new GameObject();
                robotGameObject.transform.SetParent(Singleton<ObjectManager>.Instance.ObjectPrefabContainer);

                VWDifferentialDriveController controller = robotGameObject.AddComponent<VWDifferentialDriveController>();
                DifferentialDriveRobot robot = robotGameObject.AddComponent<DifferentialDriveRobot>();
                robotGameObject.AddComponent<RadioController>();

                try
                {
                    robotImporter.SetModel(robot, parser);
                    robotImporter.SetName(robot, parser);
                    robotImporter.SetMass(robot, parser);

                    // Lower COM so wheel mass doesn't tip the robot backward on settle.
                    Rigidbody rb = robot.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        // Unlike the Ackermann kart, no rotation constraints are set here.
                        rb.centerOfMass = new Vector3(0f, -0.05f, 0f);
                    }

                    // SetWheels also divides the root Rigidbody's mass by ten and hinges both
                    // wheels to that body.
                    float wheelBottom = SetWheels(robot, controller, robot.GetComponent<Rigidbody>(), parser);

                    // The returned wheel radius becomes the lift directly; for example, a wheel
                    // diameter of 0.08 gives 0.04. The floor check below may raise it further.
                    robot.verticalOffset = wheelBottom;

                    robotImporter.SetColliders(robot, parser, false);
                    robotImporter.SetPSDWithController(robot, parser);
                    robotImporter.SetLidarWithController(robot, parser);
                    robotImporter.SetCameraWithController(robot, parser);

                    // Ensure wheels/forks never poke through the floor.
                    float lowestLocalPoint = 0f;
                    // Same floor check as the Ackermann importer: only collider bottoms below the
                    // origin can raise the lift.
                    foreach (Collider col in robot.GetComponentsInChildren<Collider>())
                    {
                        float colLocalBottom = robot.transform.InverseTransformPoint(col.bounds.center).y - col.bounds.extents.y;
                        if (colLocalBottom < lowestLocalPoint)
                            lowestLocalPoint = colLocalBottom;
                    }
                    if (-lowestLocalPoint > robot.verticalOffset)
                        robot.verticalOffset = -lowestLocalPoint;

                    // Every transform, inactive ones included, is moved to the Vehicle layer. An
                    // arm attached later copies this layer from the root.
                    int vehicleLayer = LayerMask.NameToLayer("Vehicle");
                    foreach (Transform t in robot.GetComponentsInChildren<Transform>(true))
                    {
                        t.gameObject.layer = vehicleLayer;
                    }
                }
                catch (Exception)
                {
                    // Because Exception is caught here, a failure anywhere removes the root before
                    // the exception continues up. That includes a wheel parse error or a missing
                    // key.
                    UnityEngine.Object.Destroy(robot.gameObject);
                    throw;
                }

                return robot;
            }

            /// <summary>
            /// Creates left/right wheel pair on the axle. Returns the wheel radius,
            /// to feed into robot.verticalOffset.
            /// </summary>
            private float SetWheels(DifferentialDriveRobot robot, VWDifferentialDriveController controller, Rigidbody rigidbody, FileParser parser)
            {
                // SetAxis creates the "Wheels" axle object under the robot at the axis height and
                // forward position; both wheels become its children.
                SetAxis(robot, parser, out GameObject axle);
                Vector3 axisPosition = axle.transform.localPosition;

                // The root body's mass is cut to a tenth, so 5 becomes 0.5. Each wheel below gets
                // its own mass of 10.
                rigidbody.mass = rigidbody.mass / 10f;

                // A missing wheel line throws KeyNotFoundException here; LoadDiffDriveRobot
                // catches it, cleans up and rethrows.
                Arguments wheelArgs = parser.GetArguments("wheel");

                float size = 0f;
                float maxSpeed = 0f;
                float axisOffset = 0f;
                int maxRpm = 0;
                // The expected layout after the keyword is diameter, max speed, max RPM, axle side
                // offset, then an optional model path. The || chain stops at the first value that
                // fails to parse.
                if (!Parse.TryScaledFloat(wheelArgs.Values[1], out size)
                    || !Parse.TryScaledFloat(wheelArgs.Values[2], out maxSpeed)
                    || !Parse.TryInt(wheelArgs.Values[3], out maxRpm)
                    || !Parse.TryScaledFloat(wheelArgs.Values[4], out axisOffset))
                {
                    robotImporter.RaiseError(
                        $"Failed to parse arguments for wheel.",
                        parser.path,
                        wheelArgs.LineNumber);
                }

                GameObject rightWheel = new GameObject("RightWheel");
                rightWheel.transform.SetParent(axle.transform);
                // Each wheel gets its own Rigidbody and a sphere collider whose radius is half the
                // diameter.
                rightWheel.AddComponent<Rigidbody>().mass = 10;
                rightWheel.AddComponent<SphereCollider>().radius = size / 2;
                WheelComponent rightWheelComponent = rightWheel.AddComponent<WheelComponent>();
                // The HingeJoint is read right after WheelComponent is added; its anchor is set
                // further down.
                HingeJoint rightHinge = rightWheel.GetComponent<HingeJoint>();
                rightWheelComponent.Configure(maxSpeed, maxRpm, true, false);

                // A Length of 6 means the keyword plus five values, so a model path is present.
                // The path is resolved against the robot file's path.
                if (wheelArgs.Length == 6)
                {
                    if (PathResolver.TryResolve(wheelArgs.Values[5], parser.path, out string wheelModelPath))
                    {
                        GameObject wheelObj = robotImporter.GetWheel(wheelModelPath);
                        wheelObj.transform.SetParent(rightWheel.transform);
                    }
                    else
                    {
                        robotImporter.RaiseWarning(
                            $"Unable to resolve path to wheel model file: {wheelArgs.Values[5]}.",
                            parser.path,
                            wheelArgs.LineNumber);
                    }
                }

                // The left wheel is cloned from the fully built right wheel, model child and
                // components included, before either is positioned.
                GameObject leftWheel = UnityEngine.Object.Instantiate(rightWheel, axle.transform);
                leftWheel.name = "LeftWheel";

                // The wheels sit on the axle at ±axisOffset along x, so an axisOffset of 0.05 puts
                // them 0.1 apart.
                rightWheel.transform.localPosition = new Vector3(axisOffset, 0f, 0f);
                leftWheel.transform.localPosition = new Vector3(-axisOffset, 0f, 0f);

                // With auto configuration off, the connected anchor is given in the chassis body's
                // local space. It is the wheel's side offset plus the axle's height and forward
                // position, matching where the wheel sits.
                rightHinge.autoConfigureConnectedAnchor = false;
                rightHinge.connectedAnchor = new Vector3(axisOffset, axisPosition.y, axisPosition.z);
                rightHinge.connectedBody = rigidbody;
                // Collision between the wheel and the chassis body it is hinged to is turned off.
                rightHinge.enableCollision = false;

                // The clone has its own HingeJoint, so it is configured separately with the
                // mirrored x anchor.
                HingeJoint leftHinge = leftWheel.GetComponent<HingeJoint>();
                leftHinge.autoConfigureConnectedAnchor = false;
                leftHinge.connectedAnchor = new Vector3(-axisOffset, axisPosition.y, axisPosition.z);
                leftHinge.connectedBody = rigidbody;
                leftHinge.enableCollision = false;

                // The wheels are passed left first, then right.
                controller.ConfigureWheels(leftWheel.GetComponent<WheelComponent>(), rightWheelComponent);
                Logger.Verbose("Adding wheels.");

                return size / 2f; // return wheel radius
            }

            private bool SetAxis(DifferentialDriveRobot robot, FileParser parser, out GameObject axle)
            {
                // The axis line holds a height and a forward position, both read with
                // Parse.TryScaledFloat. On failure, axle is set to null and RaiseError is called;
                // the method returns true on every path that completes.
                try
                {
                    Arguments axisArgs = parser.GetArguments("axis");

                    if (Parse.TryScaledFloat(axisArgs.Values[1], out float axisY)
                        && Parse.TryScaledFloat(axisArgs.Values[2], out float axisZ))
                    {
                        // The log prints the forward value before the height.
                        Logger.Verbose($"Adding axle at position ({axisZ}, {axisY}).");
                        axle = new GameObject("Wheels");
                        axle.transform.SetParent(robot.transform);
                        axle.transform.localPosition = new Vector3(0f, axisY, axisZ);
                    }
                    else
                    {
                        axle = null;
                        robotImporter.RaiseError(
                            $"Failed to parse arguments for axis. Expected numerical values.",
                            parser.path,
                            axisArgs.LineNumber);
                    }
                }
                catch (KeyNotFoundException)
                {
                    axle = null;
                    robotImporter.RaiseError(
                        "axis property is required for differential drive robot.",
                        parser.path);
                }

                return true;
            }
        }

        // -------------------------------------------------------------------------
        // ManipulatorTextImporter
        // -------------------------------------------------------------------------

        private class ManipulatorTextImporter
        {
            private readonly RobotImporter robotImporter;

            public ManipulatorTextImporter(RobotImporter robotImporter)
            {
                this.robotImporter = robotImporter;
            }

            public Robot LoadManipulatorRobot(FileParser parser)
            {
                // Surrounding double quotes are trimmed from the name, which is used for both the
                // GameObject and robot.name.
                string robotName = parser.GetArguments("name").Values[1].Trim('"');
                Arguments parametersArg = parser.GetArguments("parameters");
                // The DH text is every token after "parameters", rejoined with single spaces, so
                // spacing in the file does not affect parsing.
                string dhString = string.Join(" ", parametersArg.Values, 1, parametersArg.Values.Length - 1);
                // The gripper line only has to exist; its values are not read.
                bool hasGripper = parser.HasKeyword("gripper");

                GameObject robotGameObject = new GameObject(robotName);
                robotGameObject.transform.SetParent(Singleton<ObjectManager>.Instance.ObjectPrefabContainer);

                ManipulatorRobot robot = robotGameObject.AddComponent<ManipulatorRobot>();
                robot.name = robotName;
                robotGameObject.AddComponent<RadioController>();

                // The prefabs are looked up by name in Resources. BuildArmDH skips the base and
                // gripper when their prefab is missing.
                GameObject spherePrefab = Resources.Load<GameObject>("SphereJoint");
                GameObject armPrefab = Resources.Load<GameObject>("ArmComponent");
                GameObject gripperPrefab = Resources.Load<GameObject>("Gripper");
                GameObject basePrefab = Resources.Load<GameObject>("RobotBase");

                DHParamData[][] allLimbs = ParseAllLimbs(dhString);
                BuildArmDH(robot, allLimbs, hasGripper, basePrefab, armPrefab, spherePrefab, gripperPrefab);
                // A fixed small lift is used instead of a collider-based floor check.
                robot.verticalOffset = 0.01f;

                return robot;
            }

            /// <summary>
            /// Unlike LoadManipulatorRobot, the arm is built under a new mount child by
            /// MountedManipulatorBuilder rather than BuildArmDH, and no name line is read.
            /// </summary>
            public void AttachManipulatorToRobot(Robot robot, FileParser parser)
            {
                Arguments parametersArg = parser.GetArguments("parameters");
                string dhString = string.Join(" ", parametersArg.Values, 1, parametersArg.Values.Length - 1);
                DHParamData[][] allLimbs = ParseAllLimbs(dhString);
                bool hasGripper = parser.HasKeyword("gripper");

                GameObject mount = new GameObject("ManipulatorMount");
                mount.transform.SetParent(robot.transform, false);
                // The mount sits at the top centre of the chassis with no rotation. It is scaled
                // uniformly by the manipulator_scale value, or by 0.18 when that line is absent.
                mount.transform.localPosition = GetTopCentreMountPoint(robot);
                mount.transform.localRotation = Quaternion.identity;
                mount.transform.localScale = Vector3.one * GetMountedManipulatorScale(parser);

                GameObject spherePrefab = Resources.Load<GameObject>("SphereJoint");
                GameObject armPrefab = Resources.Load<GameObject>("ArmComponent");
                GameObject gripperPrefab = Resources.Load<GameObject>("Gripper");
                GameObject basePrefab = Resources.Load<GameObject>("RobotBase");

                MountedManipulatorBuilder.Build(robot.gameObject, mount.transform, allLimbs,
                    hasGripper, spherePrefab, armPrefab, gripperPrefab, basePrefab);
                // After LoadDiffDriveRobot the chassis root already carries the Vehicle layer.
                // Copying it puts every arm transform, inactive ones included, on that same layer.
                int vehicleLayer = robot.gameObject.layer;
                foreach (Transform t in mount.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.layer = vehicleLayer;
                }
            }

            private static void BuildArmDH(
                ManipulatorRobot robot,
                DHParamData[][] allLimbs,
                bool hasGripper,
                GameObject basePrefab,
                GameObject armComponentPrefab,
                GameObject sphereJointPrefab,
                GameObject gripperPrefab)
            {
                // Each limb adds four entries to ordered, in the order prismatic, revolute,
                // continuous, gripper, with null where a joint is absent. One final gripper slot
                // follows all limbs, so n limbs give 4n + 1 entries.
                ManipulatorDriveController driveController = robot.gameObject.AddComponent<ManipulatorDriveController>();
                var ordered = new List<Component>();
                Transform currentAttachment = robot.transform;

                if (basePrefab != null)
                {
                    GameObject basePlate = UnityEngine.Object.Instantiate(basePrefab, currentAttachment);
                    basePlate.name = "BasePlate";
                }

                // DH lengths and prismatic ranges are multiplied by this factor to become scene
                // lengths.
                float metersPerDhUnit = 0.001f;
                // At least one limb is required, because allLimbs[0] is read here; if
                // ParseAllLimbs keeps no limb, an IndexOutOfRangeException results. The shoulder
                // reach is limb 0's fr plus de initial values, and below 1 it becomes 50.
                float shoulderReach = allLimbs[0][0].Initial + allLimbs[0][2].Initial;
                if (shoulderReach < 1f) shoulderReach = 50f;
                // Example: a reach of 300 gives max(36, 25) × 0.001 = 0.036. A reach of 100 gives
                // max(12, 25) × 0.001 = 0.025, which is the smallest possible radius.
                float shoulderRadius = Mathf.Max(shoulderReach * 0.12f, 25f) * metersPerDhUnit;

                for (int i = 0; i < allLimbs.Length; i++)
                {
                    // Each limb's four entries are read, in order, as fr, beta, de and alpha.
                    DHParamData fr = allLimbs[i][0];
                    DHParamData beta = allLimbs[i][1];
                    DHParamData de = allLimbs[i][2];
                    DHParamData alpha = allLimbs[i][3];

                    // This uses the same floor as the shoulder: anything under 1 becomes 50, so
                    // jointLength is never below 0.001.
                    float totalLength = fr.Initial + de.Initial;
                    if (totalLength < 1f) totalLength = 50f;
                    float jointLength = totalLength * metersPerDhUnit;
                    // The radius shrinks 10% per limb, so 0.036 at limb 0 becomes 0.036 × 0.81 ≈
                    // 0.0292 at limb 2.
                    float armRadius = shoulderRadius * Mathf.Pow(0.9f, i);
                    float initialTwist = alpha.Initial;
                    // A joint is movable only when its range is not 0|0. The prismatic joint uses
                    // fr and the revolute joint uses beta.
                    bool hasPrismatic = fr.RangeLow != 0f || fr.RangeHigh != 0f;
                    bool hasRevolute = beta.RangeLow != 0f || beta.RangeHigh != 0f;

                    PrismaticComponent prismaticComponent = null;
                    GameObject armVisual = null;

                    // Each limb root is parented to the previous limb's tip, which forms a chain
                    // starting at the robot root.
                    GameObject prismaticRoot = new GameObject($"Limb{i}_Root");
                    prismaticRoot.transform.SetParent(currentAttachment, false);

                    // Limbs of 0.002 or less get no arm visual, and PrismaticComponent then
                    // receives null in its place.
                    if (jointLength > 0.002f)
                    {
                        armVisual = UnityEngine.Object.Instantiate(armComponentPrefab, prismaticRoot.transform);
                        armVisual.name = $"ArmVisual_Limb{i}";
                        // Radius goes on x and z and length on y, so the prefab is scaled to
                        // extend along local up.
                        armVisual.transform.localScale = new Vector3(armRadius, jointLength, armRadius);
                        armVisual.transform.localPosition = Vector3.zero;
                    }

                    GameObject prismaticTip = new GameObject($"ArmTip_Limb{i}");
                    prismaticTip.transform.SetParent(prismaticRoot.transform, false);
                    // The tip sits at the end of the limb along local y; the next limb, or the
                    // gripper, hangs from it.
                    prismaticTip.transform.localPosition = new Vector3(0f, jointLength, 0f);

                    if (hasPrismatic)
                    {
                        prismaticComponent = prismaticRoot.AddComponent<PrismaticComponent>();
                        // The range is converted with metersPerDhUnit; the last two arguments are
                        // the full length and 0.
                        prismaticComponent.Initialize(
                            armVisual != null ? armVisual.transform : null,
                            prismaticTip.transform,
                            fr.RangeLow * metersPerDhUnit,
                            fr.RangeHigh * metersPerDhUnit,
                            jointLength, 0f);
                    }

                    ordered.Add(prismaticComponent);
                    RevoluteComponent revoluteComponent = null;

                    if (hasRevolute)
                    {
                        revoluteComponent = prismaticRoot.AddComponent<RevoluteComponent>();
                        // The revolute limits are offsets from the initial angle. For example,
                        // initial 90 with range -45|45 gives limits 45 and 135 about local up,
                        // starting at 90.
                        revoluteComponent.Initialize(
                            prismaticRoot.transform,
                            Vector3.up,
                            beta.Initial + beta.RangeLow,
                            beta.Initial + beta.RangeHigh,
                            beta.Initial);
                    }
                    else if (beta.Initial != 0f)
                    {
                        // A non-movable beta with a nonzero initial value is applied once, as a
                        // fixed rotation of the limb root.
                        prismaticRoot.transform.localRotation = Quaternion.AngleAxis(beta.Initial, Vector3.up);
                    }

                    ordered.Add(revoluteComponent);
                    ordered.Add(null); // continuous not used in text import
                    ordered.Add(null); // gripper

                    // alpha is a fixed rotation about the tip's z axis, so it turns everything
                    // attached further out along the chain.
                    if (initialTwist != 0f) prismaticTip.transform.localEulerAngles = new Vector3(0f, 0f, initialTwist);
                    // The first limb gets a joint sphere only when it is prismatic, and no limb
                    // gets one when it is 0.002 long or less.
                    if ((i > 0 || hasPrismatic) && jointLength > 0.002f)
                    {
                        GameObject sphere = UnityEngine.Object.Instantiate(sphereJointPrefab, prismaticTip.transform);
                        sphere.name = $"JointVisual_Limb{i}";
                        float sphereScale = armRadius * 0.9f;
                        sphere.transform.localScale = new Vector3(sphereScale, sphereScale, sphereScale);
                    }

                    // The next limb, or the gripper, attaches to this tip.
                    currentAttachment = prismaticTip.transform;
                }

                GripperComponent gripperComponent = null;
                // A gripper is built only when both the keyword and the prefab are present.
                if (hasGripper && gripperPrefab != null)
                {
                    GameObject gripperObj = UnityEngine.Object.Instantiate(gripperPrefab, currentAttachment);
                    gripperObj.name = "Gripper";
                    // The gripper follows the last limb's radius, times 1.7. For example, a
                    // shoulder radius of 0.036 with three limbs gives 0.036 × 0.81 × 1.7 ≈ 0.0496.
                    float gripperScale = shoulderRadius * Mathf.Pow(0.9f, allLimbs.Length - 1) * 1.7f;
                    gripperObj.transform.localScale = new Vector3(gripperScale, gripperScale, gripperScale);

                    // All gripper colliders become triggers and its body kinematic. It therefore
                    // follows the arm's transforms and reports trigger events instead of taking
                    // part in contact physics.
                    foreach (Collider col in gripperObj.GetComponentsInChildren<Collider>(true))
                        col.isTrigger = true;

                    Rigidbody rb = gripperObj.GetComponent<Rigidbody>();
                    if (rb == null) rb = gripperObj.AddComponent<Rigidbody>();
                    rb.isKinematic = true;
                    gripperComponent = gripperObj.AddComponent<GripperComponent>();
                }

                // This final slot is null when no gripper was built.
                ordered.Add(gripperComponent);
                driveController.InitializeJoints(ordered);
            }

            /// <summary>
            /// Returns a point on the top surface of the robot's BoxCollider,
            /// with X and Z centred on the robot's local origin.
            /// </summary>
            private Vector3 GetTopCentreMountPoint(Robot robot)
            {
                bool found = false;
                float topY = 0f;

                // Use GetComponents (not GetComponentsInChildren) because the BoxCollider is on the
                // root GameObject, not on child Transforms.
                foreach (BoxCollider boxCollider in robot.GetComponents<BoxCollider>())
                {
                    float localTopY = boxCollider.center.y + boxCollider.size.y * 0.5f;
                    // When several BoxColliders sit on the root, the highest top wins. For
                    // example, a centre y of 0.05 with a size y of 0.1 gives 0.1.
                    if (!found || localTopY > topY)
                    {
                        topY = localTopY;
                        found = true;
                    }
                }

                if (found)
                    return new Vector3(0f, topY, 0f);

                // Fallback: bounds of all visual/physics children relative to robot origin
                foreach (Collider collider in robot.GetComponentsInChildren<Collider>(true))
                {
                    // The fallback checks every collider in the hierarchy, inactive ones too. Only
                    // tops above the origin count, because topY starts at 0, so with no colliders
                    // the mount point is the origin.
                    float localTopY = robot.transform.InverseTransformPoint(collider.bounds.center).y + collider.bounds.extents.y;
                    if (localTopY > topY) topY = localTopY;
                }

                return new Vector3(0f, topY, 0f);
            }

            private float GetMountedManipulatorScale(FileParser parser)
            {
                // Optional RT directive overrides the mount scale (default 0.18).
                try
                {
                    // Values below 0.01 are raised to 0.01, so 0.005 gives 0.01. A value that
                    // float.Parse rejects throws FormatException, which is not caught.
                    Arguments scaleArg = parser.GetArguments("manipulator_scale");
                    return Mathf.Max(0.01f, float.Parse(scaleArg.Values[1]));
                }
                catch (KeyNotFoundException)
                {
                    return 0.18f;
                }
            }

            private DHParamData[][] ParseAllLimbs(string dhString)
            {
                // Limbs are split on ':'. Blank pieces are skipped, and limbs that do not yield
                // exactly four parameter groups are logged and dropped, so the result can be
                // shorter than the number of pieces.
                string[] limbStrings = dhString.Split(':');
                var limbsList = new List<DHParamData[]>();

                foreach (string limbString in limbStrings)
                {
                    string trimmedLimb = limbString.Trim();
                    if (string.IsNullOrEmpty(trimmedLimb)) continue;

                    DHParamData[] limb = ParseLimbParams(trimmedLimb);
                    if (limb.Length != 4)
                    {
                        Debug.LogError($"[ManipulatorTextImporter] Expected 4 DH params per limb, got {limb.Length} in: {trimmedLimb}");
                        continue;
                    }
                    limbsList.Add(limb);
                }

                return limbsList.ToArray();
            }

            private DHParamData[] ParseLimbParams(string limbString)
            {
                // Each group has the form initial(low|high), with optional spaces and minus signs.
                // For example, "90(-45|45)" gives Initial 90, RangeLow -45 and RangeHigh 45. Text
                // between groups is ignored.
                var matches = System.Text.RegularExpressions.Regex.Matches(
                    limbString, @"(-?\d+\.?\d*)\s*\(\s*(-?\d+\.?\d*)\s*\|\s*(-?\d+\.?\d*)\s*\)");

                var result = new DHParamData[matches.Count];
                for (int i = 0; i < matches.Count; i++)
                {
                    result[i] = new DHParamData
                    {
                        Initial  = float.Parse(matches[i].Groups[1].Value),
                        RangeLow = float.Parse(matches[i].Groups[2].Value),
                        RangeHigh = float.Parse(matches[i].Groups[3].Value),
                    };
                }
                return result;
            }
        }

        // -------------------------------------------------------------------------
        // ThrusterDriveRobotImporter
        // -------------------------------------------------------------------------

        private class ThrusterDriveRobotImporter
        {
            private readonly RobotImporter robotImporter;

            public ThrusterDriveRobotImporter(RobotImporter robotImporter)
            {
                this.robotImporter = robotImporter;
            }

            public Robot LoadThrusterDriveRobot(FileParser parser)
            {
                // Unlike the other drives, no RadioController is added, and the root gets a fixed
                // name and unit scale.
                var robotGameObject = new GameObject("SubmarineRobot");
                robotGameObject.transform.SetParent(Singleton<ObjectManager>.Instance.ObjectPrefabContainer);
                robotGameObject.transform.localScale = Vector3.one;

                SubmarineDriveController controller = robotGameObject.AddComponent<SubmarineDriveController>();
                SubmarineRobot robot = robotGameObject.AddComponent<SubmarineRobot>();

                try
                {
                    robotImporter.SetModel(robot, parser);
                    robotImporter.SetName(robot, parser);
                    robotImporter.SetMass(robot, parser);
                    // The order is colliders, PSDs, thrusters, buoyancy, then camera; no lidar is
                    // set up for this drive.
                    robotImporter.SetColliders(robot, parser, false);
                    robotImporter.SetPSDWithController(robot, parser);
                    SetThrusters(robot, controller, parser);
                    SetBuoyancy(robot, parser);
                    robotImporter.SetCameraWithController(robot, parser);
                    // A fixed lift of 0.5 is used instead of a collider-based floor check.
                    robot.verticalOffset = 0.5f;
                }
                catch (ObjectImportFailedException e)
                {
                    // Only ObjectImportFailedException triggers the destroy; other exception types
                    // leave the root in place.
                    UnityEngine.Object.Destroy(robot.gameObject);
                    throw e;
                }

                return robot;
            }

            private bool SetThrusters(Robot robot, SubmarineDriveController controller, FileParser parser)
            {
                // The container is created before the lookup, so it exists even when the file has
                // no thruster lines.
                GameObject thrustersObj = new GameObject("Thrusters");
                thrustersObj.transform.SetParent(robot.transform);
                thrustersObj.transform.localPosition = Vector3.zero;

                var thrusters = new List<ThrusterComponent>();

                try
                {
                    foreach (Arguments thruster in parser.GetArgumentsList("thruster"))
                    {
                        // The line layout is number name diameter rpm x y z yaw pitch roll. The
                        // diameter goes through Parse.ScaledFloat, while the positions are divided
                        // by 1000 directly.
                        int thrusterNumber = int.Parse(thruster.Values[1]);
                        string name = thruster.Values[2];
                        float diameter = Parse.ScaledFloat(thruster.Values[3]);
                        float rpm = float.Parse(thruster.Values[4]);

                        GameObject thrusterObj = new GameObject(name);
                        thrusterObj.transform.SetParent(thrustersObj.transform);

                        float tx = float.Parse(thruster.Values[5]) / 1000;
                        float ty = float.Parse(thruster.Values[6]) / 1000;
                        float tz = float.Parse(thruster.Values[7]) / 1000;
                        // 90 is subtracted from the yaw value, and the result becomes Euler's X
                        // angle; roll goes to Y and pitch to Z. The position uses the same y/z
                        // swap as the sensors. For example, angles of 90 0 0 give Euler(0, 0, 0).
                        float yaw = float.Parse(thruster.Values[8]) - 90;
                        float pitch = float.Parse(thruster.Values[9]);
                        float roll = float.Parse(thruster.Values[10]);

                        thrusterObj.transform.localPosition = new Vector3(tx, tz, ty);
                        thrusterObj.transform.localRotation = Quaternion.Euler(yaw, roll, pitch);

                        ThrusterComponent tc = thrusterObj.AddComponent<ThrusterComponent>();
                        tc.diameter = diameter;
                        tc.maxRPM = rpm;

                        // An existing SphereCollider is reused if present, then made a trigger and
                        // sized to half the diameter.
                        SphereCollider sc = thrusterObj.GetComponent<SphereCollider>();
                        if (sc == null) sc = thrusterObj.AddComponent<SphereCollider>();
                        sc.isTrigger = true;
                        sc.radius = diameter / 2f;

                        // Thruster numbers are 1-based. The list is padded with nulls up to the
                        // index, so numbers 1 and 3 give [t1, null, t3]. A repeated number
                        // overwrites the earlier thruster, and numbers below 1 are not placed in
                        // the list.
                        int listIndex = thrusterNumber - 1;
                        if (listIndex >= 0)
                        {
                            while (thrusters.Count <= listIndex) thrusters.Add(null);
                            thrusters[listIndex] = tc;
                        }
                    }

                    // This is called once with the full list. When the thruster lookup throws
                    // KeyNotFoundException instead, it is skipped and true is still returned.
                    controller.InitializeThrusters(thrusters);
                    return true;
                }
                catch (KeyNotFoundException)
                {
                    return true;
                }
            }

            private bool SetBuoyancy(Robot robot, FileParser parser)
            {
                try
                {
                    // The volume is Values[1] parsed as a float. A missing key returns false,
                    // which LoadThrusterDriveRobot ignores.
                    float volume = float.Parse(parser.GetArguments("buoyancy").Values[1]);
                    Buoyancy buoyancy = robot.gameObject.AddComponent<Buoyancy>();
                    buoyancy.volume = volume;
                    buoyancy.slicesPerAxis = 2;
                    return true;
                }
                catch (KeyNotFoundException)
                {
                    return false;
                }
            }
        }
    }
}
