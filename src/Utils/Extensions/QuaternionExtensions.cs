using UnityEngine;

namespace EyeSim.Utils.Extensions
{
    public static class QuaternionExtensions
    {
        /// <summary>
        /// The rotation about the same axis by t times the angle, e.g. half of a 90 degree turn
        /// for t = 0.5. The shorter of the two equal rotations q and -q is scaled.
        /// </summary>
        public static Quaternion Pow(this Quaternion q, float t)
        {
            if (q.w < 0f) q = new Quaternion(-q.x, -q.y, -q.z, -q.w);
            q.ToAngleAxis(out float angle, out Vector3 axis);
            return Quaternion.AngleAxis(angle * t, axis);
        }
    }
}
