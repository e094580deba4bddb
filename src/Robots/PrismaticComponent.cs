/*
 * Drives a prismatic joint toward a target extension at a fixed speed each frame. It stretches the
 * arm visual's Y scale and raises the joint anchor to baseArmLength plus the current extension.
 * Targets come either from a 0–255 command mapped linearly onto the min–max range or from a
 * clamped extension in meters.
 */
using UnityEngine;

namespace EyeSim.Robots
{
    // Component that performs linear translation along the arm axis for Prismatic Joints
    public class PrismaticComponent : MonoBehaviour
    {
        public float minExtension;
        public float maxExtension;
        public float moveSpeed = 0.5f;

        // Global simulation speed scale.
        public static float SpeedScale = 1f;

        public float currentExtension;
        [SerializeField] private float targetExtension;

        [SerializeField] private Transform armVisual;
        [SerializeField] private Transform jointAnchor;
        [SerializeField] private float baseArmLength;

        public void Initialize(Transform visual, Transform anchor, float min, float max, float baseLength, float initial)
        {
            armVisual = visual;
            jointAnchor = anchor;
            minExtension = min;
            maxExtension = max;
            baseArmLength = baseLength;
            currentExtension = initial;
            targetExtension = initial;
            ApplyVisualExtension();
        }

        public void SetPosition(int commandValue)
        {
            // Mathf.Lerp clamps the fraction, so commands beyond 0–255 stay at the range ends.
            // With min 0 and max 0.1, command 128 targets about 0.0502.
            float normalized = commandValue / 255f;
            targetExtension = Mathf.Lerp(minExtension, maxExtension, normalized);
        }

        public void SetExtension(float targetExtensionMeters)
        {
            targetExtension = Mathf.Clamp(targetExtensionMeters, minExtension, maxExtension);
        }

        private void Update()
        {
            if (Mathf.Abs(currentExtension - targetExtension) > 0.001f)
            {
                // The step is moveSpeed × SpeedScale × frame time, so 0.5 m/s at 60 fps moves
                // about 0.0083 per frame. Within 0.001 of the target, updates stop.
                currentExtension = Mathf.MoveTowards(currentExtension, targetExtension, moveSpeed * SpeedScale * Time.deltaTime);
                ApplyVisualExtension();
            }
        }

        private void ApplyVisualExtension()
        {
            if (armVisual != null && jointAnchor != null)
            {
                // Extend visual up along local Y
                Vector3 visualScale = armVisual.localScale;
                armVisual.localScale = new Vector3(visualScale.x, baseArmLength + currentExtension, visualScale.z);

                // Move anchor up to match extension
                Vector3 anchorPos = jointAnchor.localPosition;
                jointAnchor.localPosition = new Vector3(anchorPos.x, baseArmLength + currentExtension, anchorPos.z);
            }
        }
    }
}
