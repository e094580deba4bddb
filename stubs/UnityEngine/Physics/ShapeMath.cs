// Stand-in plumbing for the engine's collider shapes (UnityEngine): exact ray tests against oriented boxes,
// spheres and capsules, and their world bounds. Internal only.
using System;

namespace UnityEngine
{
    internal static class ShapeMath
    {
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));

        internal static Vector3 Axis(int index) => index == 0 ? Vector3.right : index == 1 ? Vector3.up : Vector3.forward;

        /// Oriented box of half extents `half` around `center` with rotation `rotation`.
        internal static bool RayBox(Vector3 origin, Vector3 direction, Vector3 center, Quaternion rotation, Vector3 half,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Quaternion inverse = Quaternion.Inverse(rotation);
            Vector3 o = inverse * (origin - center);
            Vector3 d = inverse * direction;
            if (Math.Abs(o.x) < half.x && Math.Abs(o.y) < half.y && Math.Abs(o.z) < half.z) return false;

            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], hi = half[i];
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > tMin) { tMin = enter; axis = i; sign = di > 0f ? -1f : 1f; }
                if (exit < tMax) tMax = exit;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            distance = tMin;
            normal = rotation * (Axis(axis) * sign);
            return true;
        }

        internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 oc = origin - center;
            float c = Vector3.Dot(oc, oc) - radius * radius;
            if (c < 0f) return false; // starts inside
            float b = Vector3.Dot(oc, direction);
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = radius > 0f ? (origin + direction * t - center) / radius : -direction;
            return true;
        }

        /// Capsule: the points within `radius` of the segment p0..p1.
        internal static bool RayCapsule(Vector3 origin, Vector3 direction, Vector3 p0, Vector3 p1, float radius,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (SqrDistanceToSegment(origin, p0, p1) < radius * radius) return false;

            float best = float.PositiveInfinity;
            Vector3 bestNormal = Vector3.zero;
            if (RaySphere(origin, direction, p0, radius, out float t, out Vector3 n) && t < best) { best = t; bestNormal = n; }
            if (RaySphere(origin, direction, p1, radius, out t, out n) && t < best) { best = t; bestNormal = n; }

            Vector3 seg = p1 - p0;
            float length = seg.magnitude;
            if (length > 1e-9f)
            {
                Vector3 a = seg / length;
                Vector3 ao = origin - p0;
                Vector3 dPerp = direction - a * Vector3.Dot(direction, a);
                Vector3 oPerp = ao - a * Vector3.Dot(ao, a);
                float qa = Vector3.Dot(dPerp, dPerp);
                if (qa > 1e-12f)
                {
                    float qb = 2f * Vector3.Dot(dPerp, oPerp);
                    float qc = Vector3.Dot(oPerp, oPerp) - radius * radius;
                    float disc = qb * qb - 4f * qa * qc;
                    if (disc >= 0f)
                    {
                        float tc = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                        float s = Vector3.Dot(ao + direction * tc, a);
                        if (tc >= 0f && s >= 0f && s <= length && tc < best)
                        {
                            best = tc;
                            Vector3 radial = oPerp + dPerp * tc;
                            bestNormal = radius > 0f ? radial / radius : -direction;
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            distance = best;
            normal = bestNormal;
            return true;
        }

        internal static float SqrDistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            float s = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2) : 0f;
            Vector3 closest = a + ab * s;
            return Vector3.Dot(p - closest, p - closest);
        }

        internal static Bounds BoxBounds(Vector3 center, Quaternion rotation, Vector3 half)
        {
            Vector3 extents = Abs(rotation * new Vector3(half.x, 0f, 0f))
                              + Abs(rotation * new Vector3(0f, half.y, 0f))
                              + Abs(rotation * new Vector3(0f, 0f, half.z));
            return new Bounds(center, extents * 2f);
        }

        internal static Bounds CapsuleBounds(Vector3 p0, Vector3 p1, float radius)
        {
            Vector3 r = new Vector3(radius, radius, radius);
            Vector3 min = Vector3.Min(p0, p1) - r;
            Vector3 max = Vector3.Max(p0, p1) + r;
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
