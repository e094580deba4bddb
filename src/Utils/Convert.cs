using UnityEngine;

namespace EyeSim.Utils
{
    /// <summary>
    /// Converts between the simulation's world frame (millimetres; x and y on the floor, z up,
    /// right-handed; yaw counter-clockwise seen from above) and the engine's (metres; y up,
    /// left-handed; yaw clockwise seen from above). Simulation x is engine x and simulation y is
    /// engine z, so a robot's forward axis (engine z) is the simulation's y at yaw 0.
    /// </summary>
    public static class Convert
    {
        private const float MillimetresToMetres = 0.001f;
        private const float MetresToMillimetres = 1000f;

        // (x, y, z) mm -> (x, z, y) m; e.g. (500, 300, 0) becomes (0.5, 0, 0.3).
        public static Vector3 EyeSimToUnityPosition(Vector3 position)
        {
            return new Vector3(position.x, position.z, position.y) * MillimetresToMetres;
        }

        public static Vector3 UnityToEyeSimPosition(Vector3 position)
        {
            return new Vector3(position.x, position.z, position.y) * MetresToMillimetres;
        }

        // Swapping y and z mirrors the frame, so a rotation keeps its angle while its axis is
        // swapped and negated: a counter-clockwise yaw about z becomes a clockwise-positive yaw
        // of the opposite sign about y. The mapping is its own inverse.
        public static Quaternion EyeSimToUnityOrientation(Quaternion orientation)
        {
            return new Quaternion(-orientation.x, -orientation.z, -orientation.y, orientation.w);
        }

        public static Quaternion UnityToEyeSimOrientation(Quaternion orientation)
        {
            return new Quaternion(-orientation.x, -orientation.z, -orientation.y, orientation.w);
        }

        // Yaw in degrees, counter-clockwise, to an engine rotation about its up axis.
        public static Quaternion EyeSimYawToUnityOrientation(float yaw)
        {
            return Quaternion.Euler(0f, -yaw, 0f);
        }

        // Engine yaw in degrees (clockwise) to a counter-clockwise angle in (-180, 180].
        public static float UnityToEyeSimAngle(float yaw)
        {
            float angle = Mathf.Repeat(-yaw, 360f);
            return angle > 180f ? angle - 360f : angle;
        }
    }
}
