using System;
using UnityEngine;

namespace EyeSim.Utils.Extensions
{
    /// <summary>
    /// Colliders added to a placeable object's own GameObject, in its local space (metres).
    /// </summary>
    public static class PlaceableObjectExtensions
    {
        public static void AddBoxCollider(this PlaceableObject obj, Vector3 size, Vector3 centre)
        {
            BoxCollider box = obj.gameObject.AddComponent<BoxCollider>();
            box.size = size;
            box.center = centre;
        }

        public static void AddSphereCollider(this PlaceableObject obj, Vector3 centre, float radius)
        {
            SphereCollider sphere = obj.gameObject.AddComponent<SphereCollider>();
            sphere.center = centre;
            sphere.radius = radius;
        }

        /// <param name="axis">The capsule's long axis: "x", "y" or "z".</param>
        /// <exception cref="ArgumentOutOfRangeException">The axis is not x, y or z.</exception>
        public static void AddCapsuleCollider(this PlaceableObject obj, Vector3 centre, float radius, float height, string axis)
        {
            int direction;
            switch (axis.ToLower())
            {
                case "x": direction = 0; break;
                case "y": direction = 1; break;
                case "z": direction = 2; break;
                default: throw new ArgumentOutOfRangeException(nameof(axis), axis);
            }

            CapsuleCollider capsule = obj.gameObject.AddComponent<CapsuleCollider>();
            capsule.center = centre;
            capsule.radius = radius;
            capsule.height = height;
            capsule.direction = direction;
        }
    }
}
