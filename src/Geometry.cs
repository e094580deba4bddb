/*
 * Static helpers that test whether a 2D point lies near an axis-aligned box or near a line
 * segment, within a tolerance.
 */
using UnityEngine;

namespace EyeSim
{
    public static class Geometry
    {
        /// <summary>
        /// Corners may be given in any order. For example, c1=(0,0) and c2=(4,4) with threshold 2
        /// accept x and y from -2 to 6.
        /// </summary>
        public static bool Inside(Vector2 point, Vector2 c1, Vector2 c2, double threshold = 2)
        {
            return point.y >= Mathf.Min(c1.y, c2.y) - threshold && point.y <= Mathf.Max(c1.y, c2.y) + threshold &&
                   point.x >= Mathf.Min(c1.x, c2.x) - threshold && point.x <= Mathf.Max(c1.x, c2.x) + threshold;
        }

        /// <summary>
        /// The two end distances add up to exactly the segment length on the segment, and exceed it
        /// more as the point moves away.
        /// </summary>
        public static bool Between(Vector2 point, Vector2 p1, Vector2 p2, double threshold = 2)
        {
            return (p1 - point).magnitude + (p2 - point).magnitude - (p1 - p2).magnitude <= threshold;
        }

        public enum Axis
        {
            X,
            Y,
            Z,
            None
        }
    }
}
