/*
 * Drags the gizmo's transform across a fixed world plane by intersecting the mouse ray with it;
 * the plane comes from a planar handle's corners as last drawn.
 */
using EyeSim.Interactions;
using UnityEngine;

namespace EyeSim.Gizmos.Interactions
{
    public class MoveTransformPlaneInteraction : MoveTransformInteraction
    {
        private readonly Plane plane;
        private Ray ray;
        private Vector3 hitPoint;
        private float enter;
        private Vector3 offset;

        public MoveTransformPlaneInteraction(TransformGizmo transformGizmo, Plane plane) : base(transformGizmo)
        {
            this.plane = plane;
        }

        /// <summary>
        /// Records the vector from the object to the first hit, so the object keeps that distance
        /// from the cursor instead of snapping its centre under it.
        /// </summary>
        public override bool Begin()
        {
            Raycast(out hitPoint);
            offset = hitPoint - transform.position;
            return true;
        }

        public override void Update()
        {
            if (Raycast(out hitPoint))
            {
                // When the ray runs parallel to the plane or misses it, the transform is left as
                // it is.
                transform.position = hitPoint - offset;
            }
        }

        private bool Raycast(out Vector3 vec)
        {
            ray = camera.ScreenPointToRay(Input.mousePosition);
            if (plane.Raycast(ray, out enter))
            {
                vec = ray.GetPoint(enter);
                return true;
            }
            vec = Vector3.zero;
            return false;
        }
    }
}
