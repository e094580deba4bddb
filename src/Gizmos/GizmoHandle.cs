/*
 * Base for a draggable gizmo part that draws itself, reports whether the mouse is over it, and
 * tracks whether it is grabbed.
 */
using UnityEngine;

namespace EyeSim.Gizmos
{
    public abstract class GizmoHandle
    {
        public abstract void DrawHandle(bool isMouseOver = false);
        public abstract bool IsMouseOver { get; }

        public abstract void Grab();
        public abstract void Ungrab();
        public bool IsGrabbed { get; protected set; }
    }
}
