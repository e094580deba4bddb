/*
 * Lets an object be dragged, seated on whatever lies under its footprint and then handed back to
 * physics. Initialise must run first, since it fills the rigidbody and renderer wrappers that the
 * physics and material switches loop over. BeginPlacement levels the object, maps its underside
 * into basePoints and turns physics off. While the object is carried, PlacementPositionAbove uses
 * those samples to find its resting height, and trigger enter/exit counts of blocking colliders
 * drive validPlacement and the valid/invalid materials. CompletePlacement restores physics and
 * materials, then blocks interaction briefly. Pose and Pose2D convert transforms between Unity and
 * EyeSim coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EyeSim.Interactions;
using EyeSim.Utils;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EyeSim
{
    [RequireComponent(typeof(Rigidbody))]
    public abstract class PlaceableObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
    {
        public string name;
        public int id;

        /// <summary>
        /// CompletePlacement clears canInteract, and InteractionDelay sets it back after this many
        /// seconds.
        /// </summary>
        private const float postInteractionDelay = 0.1f; protected bool canInteract = true;
        protected bool isLocked;
        protected bool isPlaced;
        /// <summary>
        /// True while the object overlaps no collider that blocks its placement.
        /// </summary>
        public bool validPlacement { get; private set; } = true;
        /// <summary>
        /// placementOffset is only derived through the verticalOffset setter, so Initialise
        /// re-applies this serialized value to rebuild it.
        /// </summary>
        [SerializeField] private float _verticalOffset = 0f;       

        /// <summary>
        /// World-space gap added under the computed resting height.
        /// </summary>
        private const float PlacementClearance = 0.01f;
        private const float SampleSpacing = 0.01f;
        /// <summary>
        /// The clamp keeps each axis between 3 and 24 samples, so the grid holds 9 to 576 upward
        /// casts.
        /// </summary>
        private const int MinSamplesPerAxis = 3;
        private const int MaxSamplesPerAxis = 24;

        /* Object Properties */
        public bool isMoveable => isPlaced && !isLocked;
        /// <summary>
        /// Counts distinct blocking colliders, not contact events, so one collider entered twice
        /// still counts once.
        /// </summary>
        public int collisionCount { get; private set; }
        public Pose pose => Pose.FromTransform(transform);
        public float size { get; private set; }
        /// <summary>
        /// Added to the position only by the Vector3 overload of SetPositionAndRotation.
        /// </summary>
        public Vector3 placementOffset { get; private set; }
        [SerializeField] private Sprite thumbnail;
        [SerializeField] private List<string> tags = new List<string>();
        public float verticalOffset
        {
            set
            {
                _verticalOffset = value;
                placementOffset = new Vector3(0f, value, 0f);
            }
            get => _verticalOffset;
        }

        /// <summary>
        /// Null until Initialise runs.
        /// </summary>
        protected List<PhysicsContainer> physics;
        private List<MaterialContainer> materials;

        /// <summary>
        /// Applied only to the rigidbody on this object's own GameObject, not to child rigidbodies.
        /// </summary>
        [SerializeField] internal Vector3 centreOfMass;

        /// <summary>
        /// Per-collider entry count, so a collider reported as entering more than once stays
        /// blocking until it has exited as many times.
        /// </summary>
        private readonly Dictionary<Collider, int> overlaps = new Dictionary<Collider, int>();
        private readonly List<BasePoint> basePoints = new List<BasePoint>();
        /// <summary>
        /// One buffer shared by every instance and by both cast methods. Each use reads it straight
        /// after filling it, and hits beyond 32 are dropped.
        /// </summary>
        private static readonly RaycastHit[] castHits = new RaycastHit[32];


        public void Initialise()
        {
            // Both lookups skip inactive children, so parts enabled later are not switched between
            // physical and non-physical, or recoloured.
            physics = GetComponentsInChildren<Rigidbody>().Select(r => new PhysicsContainer(r)).ToList();
            materials = GetComponentsInChildren<Renderer>(false).Select(r => new MaterialContainer(r, r.materials)).ToList();

            // A zero offset is skipped because placementOffset already defaults to a zero vector.
            if (!Mathf.Approximately(_verticalOffset, 0f)) verticalOffset = _verticalOffset;

            if (TryGetComponent(out Rigidbody rb))
            {
                  rb.centerOfMass = centreOfMass;
            }

            // The box starts at the origin with zero size and grows to enclose each mesh's
            // local-space bounds. Only its height is kept as size.
            Bounds bounds = new Bounds();
            foreach (Mesh mesh in GetComponentsInChildren<MeshFilter>().Select(meshFilter => meshFilter.sharedMesh))
            {
                bounds.Encapsulate(mesh.bounds);
            }
            size = bounds.size.y;
        }

        public Sprite Thumbnail => thumbnail;

        public void SetThumbnail(Sprite sprite)
        {
            // Null is ignored, so the current thumbnail stays.
            if (sprite != null) thumbnail = sprite;
        }

        public List<string> Tags
        {
            // Returns the live list, so changes made by callers change this object's tags.
            get => tags;
        }

        public void AddTag(string newTag)
        {
            // Duplicates are not filtered.
            tags.Add(newTag);
        }

        public void AddTag(string[] newTags)
        {
            tags.AddRange(newTags);
        }


        /* Interactions */
        public void OnDrag(PointerEventData eventData)
        {
            // No code needed here, placement will be handled by MouseController.
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Only respond to left clicks.
            if (eventData.button != 0) return;
            // Movement and dropping are left to the interaction that MouseController runs from
            // here on.
            MouseController.Instance.StartInteraction(new PickUpObjectInteraction(this));
        }

        /// <summary>
        /// Shapes always block placement; other solid colliders block it unless their layer is in the
        /// ignore mask. Nothing blocks once the object is placed.
        /// </summary>
        private bool BlocksPlacement(Collider other)
        {
            // Trigger colliders never block, and neither do this object's own colliders.
            if (isPlaced || other.isTrigger) return false;
            if (other.transform.IsChildOf(transform)) return false;

            // GetComponentInParent also searches the collider's ancestors, so any collider under a
            // Shape counts, whatever its layer.
            if (other.GetComponentInParent<World.Shape>() != null) return true;

            // The layer becomes a single bit. For example, layer 8 gives 256; if that bit is set
            // in the ignore mask, the AND is nonzero and the collider does not block.
            return ((1 << other.gameObject.layer) & ObjectManager.Instance.IgnorePlacementCollision) == 0;
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (!BlocksPlacement(collider)) return;
            // A missing key leaves n at 0, so the first entry stores 1.
            overlaps.TryGetValue(collider, out int n);
            overlaps[collider] = n + 1;
            RefreshValidity();
        }

        private void OnTriggerExit(Collider collider)
        {
            // Exits from colliders never counted as blocking are ignored. The key is dropped when
            // its count would reach zero.
            if (!overlaps.TryGetValue(collider, out int n)) return;
            if (n <= 1) overlaps.Remove(collider);
            else overlaps[collider] = n - 1;
            RefreshValidity();
        }

        private void RefreshValidity()
        {
            // Drop any contact whose collider was destroyed or disabled, e.g. an environment piece deleted
            // or replaced mid-overlap, whose trigger-exit would otherwise never arrive.
            List<Collider> stale = null;
            foreach (Collider c in overlaps.Keys)
            {
                // Unity's overloaded null check also catches destroyed colliders.
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                {
                    // The list is only allocated when something is stale. Removal happens after
                    // the loop because changing a dictionary while enumerating it throws.
                    stale ??= new List<Collider>();
                    stale.Add(c);
                }
            }
            if (stale != null)
            {
                foreach (Collider c in stale) overlaps.Remove(c);
            }

            collisionCount = overlaps.Count;
            bool valid = overlaps.Count == 0;
            // Materials are swapped only when validity actually flips.
            if (valid == validPlacement) return;
            validPlacement = valid;
            SetMaterialToValidity(valid);
        }

        private void SetMaterialToValidity(bool valid)
        {
            foreach (MaterialContainer mc in materials)
            {
                if (valid) mc.SetValid();
                else mc.SetInvalid();
            }
        }

        private void OnDestroy()
        {
            // The null-conditional covers an object destroyed before Initialise ran.
            materials?.ForEach(m => m.Release());
        }

        private void SetDefaultPhysics()
        {
            foreach (PhysicsContainer pc in physics) pc.SetDefault();
        }

        private void SetNonPhysical()
        {
            foreach (PhysicsContainer pc in physics) pc.SetNonPhysical();
        }

        private IEnumerator InteractionDelay()
        {
            // WaitForSeconds uses scaled time, so the delay stretches if the time scale is
            // lowered.
            yield return new WaitForSeconds(postInteractionDelay);
            canInteract = true;
        }

        /// <summary>
        /// Maps the object's underside: sample points across its footprint plus the height of its own
        /// lowest solid surface above each one. Samples are spaced one centimetre apart, clamped to a
        /// fixed range per axis.
        /// </summary>
        private void MapBase()
        {
            basePoints.Clear();
            // Brings collider bounds and raycasts up to date with transform changes made this
            // frame, such as the LevelTilt that BeginPlacement runs just before.
            Physics.SyncTransforms();

            List<Collider> solids = new List<Collider>();
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (!c.isTrigger && c.enabled) solids.Add(c);
            }
            // With no solid colliders basePoints stays empty, and PlacementPositionAbove falls
            // back to the cursor height.
            if (solids.Count == 0) return;

            // Measure each solid's world XZ corners in a yaw-only frame through the pivot.
            Vector3 pivot = transform.position;
            // Samples live in a frame that turns only with the object's heading, so they can be
            // re-rotated by the current yaw at placement time.
            Quaternion yaw = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
            Quaternion inverse = Quaternion.Inverse(yaw);

            float minX = float.PositiveInfinity, maxX = float.NegativeInfinity;
            float minZ = float.PositiveInfinity, maxZ = float.NegativeInfinity;
            float lowest = float.PositiveInfinity;
            foreach (Collider solid in solids)
            {
                Bounds b = solid.bounds;
                lowest = Mathf.Min(lowest, b.min.y);
                // Bit 0 picks the min or max x and bit 1 the min or max z. Corners 0 to 3 are
                // (minX,minZ), (maxX,minZ), (minX,maxZ) and (maxX,maxZ) of each world-aligned box.
                for (int corner = 0; corner < 4; corner++)
                {
                    Vector3 c = new Vector3((corner & 1) == 0 ? b.min.x : b.max.x, 0f,
                        (corner & 2) == 0 ? b.min.z : b.max.z);
                    Vector3 local = inverse * (c - new Vector3(pivot.x, 0f, pivot.z));
                    minX = Mathf.Min(minX, local.x); maxX = Mathf.Max(maxX, local.x);
                    minZ = Mathf.Min(minZ, local.z); maxZ = Mathf.Max(maxZ, local.z);
                }
            }

            // Casts start one unit below the object's lowest point and go upwards.
            float undersideY = lowest - 1f;

            // For example, a 0.5-wide footprint gives ceil(0.5/0.01)+1 = 51 samples, clamped to
            // 24. A 0.01-wide one gives 2, raised to 3.
            int countX = Mathf.Clamp(Mathf.CeilToInt((maxX - minX) / SampleSpacing) + 1, MinSamplesPerAxis, MaxSamplesPerAxis);
            int countZ = Mathf.Clamp(Mathf.CeilToInt((maxZ - minZ) / SampleSpacing) + 1, MinSamplesPerAxis, MaxSamplesPerAxis);
            for (int ix = 0; ix < countX; ix++)
            {
                for (int iz = 0; iz < countZ; iz++)
                {
                    // Since each count is at least 3, the divisor is never zero. With 3 samples
                    // the fractions are 0, 0.5 and 1, so both edges and the centre are sampled.
                    Vector2 local = new Vector2(Mathf.Lerp(minX, maxX, ix / (countX - 1f)), Mathf.Lerp(minZ, maxZ, iz / (countZ - 1f)));
                    Vector3 origin = new Vector3(pivot.x, undersideY, pivot.z) + yaw * new Vector3(local.x, 0f, local.y);
                    Ray ray = new Ray(origin, Vector3.up);
                    float best = float.PositiveInfinity;
                    foreach (Collider solid in solids)
                    {
                        // Each Collider.Raycast tests only that solid, and the range reaches 10
                        // units above the pivot. best keeps the lowest hit, which is the object's
                        // own underside above this sample.
                        if (solid.Raycast(ray, out RaycastHit hit, pivot.y - undersideY + 10f))
                            best = Mathf.Min(best, hit.point.y);
                    }
                    // Samples that miss every solid, such as gaps between legs, are dropped.
                    // Heights are stored relative to the pivot: a pivot at 1.0 with an underside
                    // at 0.8 stores -0.2.
                    if (!float.IsPositiveInfinity(best)) basePoints.Add(new BasePoint { localXZ = local, undersideY = best - pivot.y });
                }
            }
        }

        /// <summary>
        /// World position for this object with its cursor touching <paramref name="cursorGroundPoint"/>:
        /// the pose whose lowest supported part is the highest such part at or below that point over any
        /// footprint sample. Supports are colliders under a sample's own XZ, so overhangs anywhere across
        /// the footprint are caught. The 1 cm clearance keeps the object seated without penetrating the
        /// surface.
        /// </summary>
        public Vector3 PlacementPositionAbove(Vector3 cursorGroundPoint)
        {
            // The stored samples are turned by the current yaw, so the footprint follows any
            // rotation about Y made after MapBase.
            Quaternion yaw = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
            // Without an ObjectManager the mask is 0, and its complement lets every layer count as
            // support.
            int ignoredLayers = ObjectManager.Instance != null ? ObjectManager.Instance.IgnorePlacementCollision.value : 0;
            // The ray starts just above the cursor point, so a surface overhead, such as a table
            // over the cursor, is not taken for a support.
            float rayTop = cursorGroundPoint.y + PlacementClearance;
            float support = float.NegativeInfinity;
            foreach (BasePoint point in basePoints)
            {
                Vector3 sampleXZ = cursorGroundPoint + yaw * new Vector3(point.localXZ.x, 0f, point.localXZ.y);
                // Colliders on ignored layers never support the object.
                if (TryHighestSurface(new Vector3(sampleXZ.x, rayTop, sampleXZ.z), ~ignoredLayers, out float floorY))
                    support = Mathf.Max(support, floorY - point.undersideY);
            }
            // No floor anywhere under the footprint: the object comes to rest at the cursor's own height.
            if (float.IsNegativeInfinity(support)) support = cursorGroundPoint.y + verticalOffset;
            // Only the height is computed; the cursor's XZ is kept.
            return new Vector3(cursorGroundPoint.x, support + PlacementClearance, cursorGroundPoint.z);
        }

        /// <summary>
        /// Surface point under the cursor ray: the nearest collider hit, with the object's own colliders
        /// excluded, or else the environment collider.
        /// </summary>
        public bool TryGroundUnderCursor(Ray ray, out Vector3 point)
        {
            // All layers are tested, with triggers ignored. Hits come back unordered, so the loop
            // keeps the one with the smallest distance.
            int count = Physics.RaycastNonAlloc(ray, castHits, float.PositiveInfinity, ~0, QueryTriggerInteraction.Ignore);
            float best = float.PositiveInfinity;
            point = default;
            for (int i = 0; i < count; i++)
            {
                Collider c = castHits[i].collider;
                // Skipping this object's own colliders stops the dragged object from catching the
                // cursor ray.
                if (c == null || c.transform.IsChildOf(transform)) continue;
                if (castHits[i].distance < best)
                {
                    best = castHits[i].distance;
                    point = castHits[i].point;
                }
            }
            if (!float.IsPositiveInfinity(best)) return true;

            WorldManager world = WorldManager.Instance;
            // Reached only when nothing but this object was hit. The environment collider is then
            // tested on its own.
            if (world != null && world.environmentCollider != null && world.environmentCollider.Raycast(ray, out RaycastHit hit, float.PositiveInfinity))
            {
                point = hit.point;
                return true;
            }
            return false;
        }

        /// <summary>Highest collider hit going down from the ray origin, skipping this object's own.</summary>
        private bool TryHighestSurface(Vector3 from, int layerMask, out float surfaceY)
        {
            surfaceY = float.NegativeInfinity;
            // Triggers are ignored. Hits are unordered, so the maximum y gives the top surface
            // below the origin.
            int count = Physics.RaycastNonAlloc(new Ray(from, Vector3.down), castHits, float.PositiveInfinity, layerMask, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < count; i++)
            {
                Collider c = castHits[i].collider;
                if (c == null || c.transform.IsChildOf(transform)) continue;
                surfaceY = Mathf.Max(surfaceY, castHits[i].point.y);
            }
            return !float.IsNegativeInfinity(surfaceY);
        }

        public void LevelTilt()
        {
            // Keeps the heading and clears pitch and roll.
            Quaternion level = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
            if (transform.rotation != level) transform.rotation = level;
        }

        public virtual void BeginPlacement()
        {
            // Order matters: the base is mapped from the levelled pose, before physics is switched
            // off.
            LevelTilt();
            MapBase();
            SetNonPhysical();
            // Overlap counts from before placement are discarded. validPlacement is set directly
            // because RefreshValidity only reacts to changes.
            overlaps.Clear();
            collisionCount = 0;
            validPlacement = true;
            SetMaterialToValidity(true);
            // Once isPlaced is false, BlocksPlacement starts reporting blockers.
            isPlaced = false;
        }

        public virtual void CompletePlacement()
        {
            canInteract = false;
            SetDefaultPhysics();
            materials.ForEach(m => m.SetDefault());
            isPlaced = true;
            // StartCoroutine needs this GameObject to be active.
            StartCoroutine(InteractionDelay());
        }

        public void SetPositionAndRotation(Pose pose)
        {
            var t = transform;
            // The pose holds EyeSim coordinates and is converted here. Unlike the Vector3
            // overload, no placementOffset is added.
            t.position = pose.unityPosition;
            t.rotation = pose.unityOrientation;
            SetDefaultPhysics();
            isPlaced = true;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            var t = transform;
            // placementOffset raises the object by verticalOffset.
            t.position = position + placementOffset;
            t.rotation = rotation;
            SetDefaultPhysics();
            isPlaced = true;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {           
            // Focus happens only on a single click and only while InputManager.focus is set.
            if (eventData.clickCount == 1 && InputManager.focus)
            {
                MouseController.Instance.FocusOnObject(this);
            }
        }

        /* This space intentionally left blank. */
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }        

        public abstract void Delete();
        public abstract void Undelete();
        public abstract void Dispose();

        /* Helper Structs */
        private struct BasePoint
        {
            /// <summary>
            /// Offset from the pivot in the yaw-only frame.
            /// </summary>
            public Vector2 localXZ;
            /// <summary>
            /// Height of the object's lowest surface at this sample, relative to the pivot's y.
            /// </summary>
            public float undersideY;
        }
    }

    /// <summary>
    /// Stores position and orientation in EyeSim coordinates. The unity properties convert them
    /// again on every access.
    /// </summary>
    public struct Pose
    {
        public readonly Vector3 position;
        public readonly Quaternion orientation;

        public Vector3 unityPosition => Utils.Convert.EyeSimToUnityPosition(position);
        public Quaternion unityOrientation => Utils.Convert.EyeSimToUnityOrientation(orientation);
        
        /// <summary>
        /// Euler angles in degrees of the EyeSim orientation.
        /// </summary>
        public Vector3 rotation => orientation.eulerAngles;

        public Pose(Vector3 position, Quaternion orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        public static Pose FromUnityCoordinates(Vector3 position, Quaternion orientation)
        {
            Vector3 eyePosition = Utils.Convert.UnityToEyeSimPosition(position);
            Quaternion eyeOrientation = Utils.Convert.UnityToEyeSimOrientation(orientation);
            return new Pose(eyePosition, eyeOrientation);
        }

        public static Pose FromTransform(Transform transform) => FromUnityCoordinates(transform.position, transform.rotation);

        public static Pose FromEyeSimParams(float x, float y, float z, float rx, float ry, float rz)
        {
            // Used as given, with no coordinate conversion. The angles are Euler degrees.
            return new Pose(new Vector3(x, y, z), Quaternion.Euler(rx, ry, rz));
        }
    }

    public struct Pose2D
    {
        public readonly float x, y;
        public readonly float phi;

        public Pose2D(float x, float y, float phi)
        {
            this.x = x;
            this.y = y;
            this.phi = phi;
        }

        public static Pose2D FromUnityCoordinates(Vector3 position, Quaternion orientation)
        {
            // Unity x becomes x and Unity z becomes y, each scaled by 1000. For example, (1.2, 0,
            // 0.5) gives (1200, 500). Only the yaw is kept, as phi.
            float x = position.x * 1000f;
            float y = position.z * 1000f;
            float phi = Utils.Convert.UnityToEyeSimAngle(orientation.eulerAngles.y);
            return new(x, y, phi);

        }
    }
}
