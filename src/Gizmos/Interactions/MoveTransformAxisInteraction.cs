/*
 * Drags the gizmo's transform along one of its local axes. It casts the mouse ray onto a plane
 * that contains that axis and keeps only the part of the movement that lies along the axis.
 */
using EyeSim.Interactions;
using EyeSim.Interactions.Commands;
using UnityEngine;

namespace EyeSim.Gizmos.Interactions
{
    public class MoveTransformAxisInteraction : MoveTransformInteraction
    {
        private readonly Geometry.Axis axis;

        private Vector3 vector;
        private Plane plane;
        private Ray ray;
        private Vector3 hitPoint;
        private float enter;
        private Vector3 positionUpdate;
        private Vector3 offset;

        public MoveTransformAxisInteraction(TransformGizmo transformGizmo, Geometry.Axis axis) : base(transformGizmo)
        {
            this.axis = axis;
        }

        /// <summary>
        /// X drags on the plane whose normal is transform.up, and Z on the plane whose normal is
        /// transform.right; each plane contains its axis. Y uses a plane facing the camera. The
        /// first hit's distance along the axis from the object is stored as offset.
        /// </summary>
        public override bool Begin()
        {
            switch (axis)
            {
                case Geometry.Axis.X:
                    vector = transform.right;
                    plane = new Plane(transform.up, transform.position);
                    break;
                case Geometry.Axis.Y:
                    vector = transform.up;
                    plane = new Plane(camera.transform.forward, transform.position);
                    break;
                case Geometry.Axis.Z:
                    vector = transform.forward;
                    plane = new Plane(transform.right, transform.position);
                    break;
                default:
                    break;
            }
            Raycast(out offset);
            return true;
        }

        public override void Update()
        {
            if (Raycast(out positionUpdate))
            {
                // positionUpdate is measured from the current position, so subtracting offset
                // keeps the grabbed point under the cursor. For example, with an offset of 0.3 and
                // a hit 1.0 along the axis, the object moves 0.7. When the ray misses the plane,
                // the object stays put.
                transform.position += positionUpdate - offset;
            }
        }

        private bool Raycast(out Vector3 vec)
        {
            ray = camera.ScreenPointToRay(Input.mousePosition);
            if (plane.Raycast(ray, out enter))
            {
                hitPoint = ray.GetPoint(enter);
                vec = Vector3.Project(hitPoint, vector) - Vector3.Project(transform.position, vector);
                return true;
            }
            vec = Vector3.zero;
            return false;
        }
    }
}
