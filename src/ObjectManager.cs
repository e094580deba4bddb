/*
 * Keeps the catalogues of robot and inanimate-object prefabs and the lists of instances placed in
 * the scene. Prefabs come from the inspector or, after Start subscribes to the import wrapper's
 * events, from files chosen in a file dialog; each one is appended and then announced through an
 * event. Instances are cloned from prefabs by name and registered with ids drawn from one counter
 * shared by robots and objects. Clearing the scene destroys every instance and restarts that
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EyeSim.Import;
using EyeSim.Robots;
using EyeSim.Utils;
using SFB;
using UnityEngine;


namespace EyeSim
{
    /// <summary>
    /// Handles operations on all InanimateObject and robots.
    /// Also provides prefabs and thumbnails for these objects.
    /// </summary>
    public class ObjectManager : Singleton<ObjectManager>
    {
        #region Variables

        /// <summary>
        /// Copied into every slot of a MaterialContainer's valid and invalid arrays, replacing an
        /// object's own materials while placement is shown as allowed or refused.
        /// </summary>
        [Header("Placement Variables")]
        public Material validMaterial;

        public Material invalidMaterial;

        public LayerMask IgnorePlacementCollision;

        /// <summary>
        /// Handed to the OBJ loader helper in Start as the default material for loaded models.
        /// </summary>
        [Header("OBJ Import")]
        [SerializeField]
        private Material objDefaultMaterial;

        [Header("Manipulator Prefabs")]
        public GameObject sphereJointPrefab;

        public GameObject armComponentPrefab;
        public GameObject gripperPrefab;

        [Header("Inanimate Object")]
        [SerializeField]
        private List<InanimateObject> inanimateObjectPrefabs;

        [SerializeField]
        private Transform objectPrefabContainer;

        [SerializeField]
        private Sprite customObjectThumbnail;
        /// <summary>
        /// Creates a new read-only wrapper on each access; it views the live list, so prefabs added
        /// later show through it.
        /// </summary>
        public ReadOnlyCollection<InanimateObject> InanimateObjectPrefabs => new ReadOnlyCollection<InanimateObject>(inanimateObjectPrefabs);
        public Transform ObjectPrefabContainer => objectPrefabContainer;
        public Sprite CustomObjectThumbnail => customObjectThumbnail;

        [Header("Robot")]
        [SerializeField]
        private List<Robot> robotPrefabs;
        [SerializeField]
        private Sprite customRobotThumbnail;
        public ReadOnlyCollection<Robot> RobotPrefabs => new ReadOnlyCollection<Robot>(robotPrefabs);
        public Sprite CustomRobotThumbnail => customRobotThumbnail;

        // (robot name, icon) pairs for robots built from a .robi at runtime, which have no serialised
        // thumbnail; matched by name.
        [Tooltip("ADD PER-ROBOT ICONS HERE. Robots built from a .robi at runtime (LabBot, Mako, Pioneer3-AT…) have no serialised thumbnail, so they fall back to the generic icon. Add an entry per robot name and it will be used instead. Prefab robots (e.g. S4) can also just set Thumbnail on the prefab itself.")]
        [SerializeField]
        private List<RobotThumbnail> robotThumbnails = new List<RobotThumbnail>();

        [Serializable]
        public struct RobotThumbnail
        {
            [Tooltip("Robot name as it appears in the Add-Robot list, e.g. \"LabBot\". Case-insensitive.")]
            public string robotName;
            public Sprite icon;
        }

        /// <summary>
        /// Scans in order and returns the first entry that has an icon and whose name matches
        /// ignoring case. A null or empty name, or no match, gives null.
        /// </summary>
        public Sprite GetRobotThumbnail(string robotName)
        {
            if (string.IsNullOrEmpty(robotName)) return null;
            foreach (var entry in robotThumbnails)
            {
                if (entry.icon != null && !string.IsNullOrEmpty(entry.robotName)
                    && string.Equals(entry.robotName, robotName, StringComparison.OrdinalIgnoreCase))
                    return entry.icon;
            }
            return null;
        }

        #endregion

        #region EventVariables

        /// <summary>
        /// Raised after a prefab loaded from a file has been appended to its prefab list.
        /// </summary>
        public event Action<InanimateObject> onCustomObjectLoaded;
        public event Action<Robot> onCustomRobotLoaded;

        #endregion

        #region MonoVariables

        private List<InanimateObject> inanimateObjects = new List<InanimateObject>();
        private List<Robot> robots = new List<Robot>();

        // Making sure IDs are unique between objects and robots
        private int objectIds = 0;

        #endregion

        #region MonoFunctions

        /// <summary>
        /// Import events are subscribed only here, so prefabs are added to the lists only for
        /// imports that finish after Start has run.
        /// </summary>
        private void Start()
        {
            OBJLoaderHelper.DefaultMaterial = objDefaultMaterial;

            ImportWrapper.OnInanimateObjectLoaded += AddInanimateObjectPrefabToList;
            ImportWrapper.OnRobotLoaded += AddRobotToPrefabList;
        }

        #endregion

        #region UtilityFunctions

        /// <summary>
        /// Clones the prefab at y = -100, runs Initialise and returns it inactive, leaving
        /// positioning and activation to the caller. The generic overload below does the same but
        /// keeps the prefab's type.
        /// </summary>
        public static PlaceableObject CreatePlaceableObjectFromPrefab(PlaceableObject prefab)
        {
            var obj = Instantiate(prefab, new Vector3(0, -100, 0), Quaternion.identity);
            obj.Initialise();
            obj.gameObject.SetActive(false);
            return obj;
        }

        public static T CreatePlaceableObjectFromPrefab<T>(T prefab) where T : PlaceableObject
        {
            var obj = Instantiate(prefab, new Vector3(0, -100, 0), Quaternion.identity);
            obj.Initialise();
            obj.gameObject.SetActive(false);
            return obj;
        }

        #endregion

        #region RobotFunctions

        /// <summary>
        /// FindLast makes the most recently added prefab win when names clash, so a robot loaded
        /// later shadows an earlier one with the same name. Matching ignores case and skips null or
        /// destroyed entries.
        /// </summary>
        public bool TryCreateRobotByName(string name, out Robot robot)
        {
            // Locate robot model in prefab list
            var prefab = robotPrefabs.FindLast(x => x != null && string.Equals(x.gameObject.name, name, StringComparison.CurrentCultureIgnoreCase));

            if (prefab == null)
            {
                robot = null;
                return false;
            }

            robot = CreatePlaceableObjectFromPrefab(prefab);
            return true;
        }

        public bool TryCreateInanimateObjectByName(string name, out InanimateObject inanimateObject)
        {
            // An exact name match comes first, with the newest prefab winning. Failing that, the
            // first prefab with any space-separated word equal to the name is used, so "ball"
            // would find "Red Ball".
            var prefab = inanimateObjectPrefabs.FindLast(x => x != null && string.Equals(x.gameObject.name, name, StringComparison.CurrentCultureIgnoreCase));
            if (prefab == null)
            {
                prefab = inanimateObjectPrefabs.Find(x => x != null && x.gameObject.name.Split(' ').Any(word => string.Equals(word, name, StringComparison.CurrentCultureIgnoreCase)));
            }

            if (prefab == null)
            {
                inanimateObject = null;
                return false;
            }

            inanimateObject = CreatePlaceableObjectFromPrefab(prefab);
            return true;
        }

        public void LoadInanimateObjectFromFile()
        {
            var paths = StandaloneFileBrowser.OpenFilePanel("Select an object file", Settings.StartDirectoryFor(Settings.DirectoryKind.Object), "esObj", false);
            // An empty selection becomes an empty path, so nothing is imported.
            var path = paths.Length > 0 ? paths[0] : "";
            if (!string.IsNullOrEmpty(path))
                ImportWrapper.ImportInanimateObject(path);
        }

        public void AddInanimateObjectPrefabToList(InanimateObject inanimateObject)
        {
            inanimateObjectPrefabs.Add(inanimateObject);
            onCustomObjectLoaded?.Invoke(inanimateObject);
        }

        /// <summary>
        /// Pre-increments the counter shared with AddRobot, so the first id after a clear is 1 and
        /// no object shares an id with a robot until ClearScene resets it.
        /// </summary>
        public int AddInanimateObject(InanimateObject obj)
        {
            obj.id = ++objectIds;
            inanimateObjects.Add(obj);
            return objectIds;
        }

        /// <summary>
        /// Only a registered object is removed and destroyed; any other object is left untouched
        /// and false is returned.
        /// </summary>
        public bool DeleteInanimateObject(InanimateObject obj)
        {
            if (inanimateObjects.Remove(obj))
            {
                Destroy(obj.gameObject);
                return true;
            }

            return false;
        }

        public InanimateObject GetInanimateObjectById(int id)
        {
            return inanimateObjects.Find(o => o.id == id);
        }

        public int RobotCount => robots.Count;
        public int InanimateObjectCount => inanimateObjects.Count;

        #endregion

        #region RobotFunctions

        public void LoadRobotFromFile()
        {
            var paths = StandaloneFileBrowser.OpenFilePanel("Select a robi file", Settings.StartDirectoryFor(Settings.DirectoryKind.Robot), "robi", false);
            var path = paths.Length > 0 ? paths[0] : "";
            if (!string.IsNullOrEmpty(path))
                ImportWrapper.ImportRobot(path, false);
        }

        /// <summary>
        /// A missing thumbnail is looked up by the robot's name, then by its GameObject's name. If
        /// both miss, null is passed to SetThumbnail before the robot is appended and announced.
        /// </summary>
        public void AddRobotToPrefabList(Robot robot)
        {
            if (robot.Thumbnail == null)
            {
                robot.SetThumbnail(GetRobotThumbnail(robot.name) ?? GetRobotThumbnail(robot.gameObject.name));
            }
            robotPrefabs.Add(robot);
            onCustomRobotLoaded?.Invoke(robot);
        }

        /// <summary>
        /// Besides taking the next shared id, the new robot becomes the selected robot and has
        /// Identify called on it.
        /// </summary>
        public int AddRobot(Robot robot)
        {
            robot.id = ++objectIds;
            robots.Add(robot);
            Robot.SelectedRobot = robot;
            robot.Identify();
            return objectIds;
        }

        public bool DeleteRobot(Robot robot)
        {
            if (robots.Remove(robot))
            {
                Destroy(robot.gameObject);
                return true;
            }

            return false;
        }

        public Robot GetRobotById(int id)
        {
            return robots.Find(r => r.id == id);
        }

        /// <summary>
        /// Returns the live list itself, so a caller's changes alter the manager's own state.
        /// </summary>
        public List<Robot> GetAllRobots()
        {
            return robots;
        }

        #endregion

        #region SceneFunctions

        /// <summary>
        /// Stops each robot before destroying it, then empties both lists, resets the id counter so
        /// numbering restarts at 1, and clears the selection. Destroy takes effect at the end of
        /// the frame, so the GameObjects linger until then.
        /// </summary>
        public void ClearScene()
        {
            for (int i = robots.Count - 1; i >= 0; i--)
            {
                robots[i].StopRobot(true);
                Destroy(robots[i].gameObject);
            }

            robots.Clear();

            for (int i = inanimateObjects.Count - 1; i >= 0; i--)
            {
                Destroy(inanimateObjects[i].gameObject);
            }

            inanimateObjects.Clear();

            objectIds = 0;
            Robot.SelectedRobot = null;
        }

        #endregion
    }
}
