/*
 * Implements a move gizmo for the transform it sits on, with three axis arrows and three planar
 * squares. Each frame, Update refreshes the size and camera vector, picks the hovered handle and,
 * on left mouse down, grabs it. Grabbing starts a move interaction through the MouseController,
 * and that interaction calls Ungrabbed when it ends. The handles are drawn in an order that
 * depends on where the camera lies relative to the gizmo, and the hover tests run in exactly the
 * reverse order, so the handle drawn on top wins.
 */
using EyeSim.Gizmos.Interactions;
using EyeSim.Interactions;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Gizmos
{
    public class TransformGizmo : RuntimeGizmo
    {
        private MoveGizmo moveGizmo;
        protected GizmoHandle mouseOverHandle;
        protected GizmoHandle grabbedHandle;

        private void Awake()
        {
            moveGizmo = new MoveGizmo(this);
        }

        protected override void Update()
        {
            // This runs first so the hover ordering below uses this frame's cameraVector.
            base.Update();

            CheckMouseOver();

            // A press grabs whichever handle is hovered; Grab hands control to a new interaction,
            // and the handle keeps its grabbed colour until Ungrabbed.
            if (mouseOverHandle != null && Input.GetMouseButtonDown(0))
            {
                grabbedHandle = mouseOverHandle;
                grabbedHandle.Grab();
            }
        }

        /// <summary>
        /// Called from the interaction's Click and Cancel; it dereferences grabbedHandle, so a
        /// handle must be grabbed.
        /// </summary>
        public void Ungrabbed()
        {
            grabbedHandle.Ungrab();
            grabbedHandle = null;
        }

        /// <summary>
        /// Passes the hover state so the handle can choose its colour: magenta when grabbed, yellow
        /// when hovered, otherwise its own colour.
        /// </summary>
        protected void DrawGizmoHandle(GizmoHandle handle)
        {
            if (handle == mouseOverHandle)
            {
                handle.DrawHandle(true);
                return;
            }
            handle.DrawHandle(false);
        }

        protected override void DrawGizmo()
        {
            moveGizmo.DrawGizmo();
        }

        /// <summary>
        /// MoveGizmo sets mouseOverHandle itself when it finds a handle, so only the not-found case
        /// is cleared here.
        /// </summary>
        protected void CheckMouseOver()
        {
            var handleFound = moveGizmo.CheckMouseOver();
            if (!handleFound)
            {
                mouseOverHandle = null;
            }
        }

        private class MoveGizmo
        {
            private readonly TransformGizmo transformGizmo;
            private readonly MoveGizmoPlanarHandle xyPlaneHandle;
            private readonly MoveGizmoPlanarHandle xzPlaneHandle;
            private readonly MoveGizmoPlanarHandle yzPlaneHandle;
            private readonly MoveGizmoAxisHandle xAxisHandle;
            private readonly MoveGizmoAxisHandle yAxisHandle;
            private readonly MoveGizmoAxisHandle zAxisHandle;

            public MoveGizmo(TransformGizmo transformGizmo)
            {
                this.transformGizmo = transformGizmo;

                // The planes are quarter-size copies of the unit quads, each coloured by the axis
                // normal to it (XZ green, YZ red, XY blue). The axes use the shared unit lines
                // with a more opaque alpha.
                xzPlaneHandle = new MoveGizmoPlanarHandle(transformGizmo, Quad.XZ * 0.25, new Color(0, 1, 0, 0.4f));
                yzPlaneHandle = new MoveGizmoPlanarHandle(transformGizmo, Quad.YZ * 0.25, new Color(1, 0, 0, 0.4f));
                xyPlaneHandle = new MoveGizmoPlanarHandle(transformGizmo, Quad.XY * 0.25, new Color(0, 0, 1, 0.4f));
                xAxisHandle = new MoveGizmoAxisHandle(transformGizmo, Line.X, new Color(1, 0, 0, 0.8f));
                yAxisHandle = new MoveGizmoAxisHandle(transformGizmo, Line.Y, new Color(0, 1, 0, 0.8f));
                zAxisHandle = new MoveGizmoAxisHandle(transformGizmo, Line.Z, new Color(0, 0, 1, 0.8f));
            }

            /// <summary>
            /// The second plane drawn appears over the first; the order flips depending on whether
            /// the camera's offset from the gizmo is larger in x than in z.
            /// </summary>
            private void DrawVerticalPlaneHandles()
            {
                if (transformGizmo.cameraVector.x > transformGizmo.cameraVector.z)
                {
                    transformGizmo.DrawGizmoHandle(yzPlaneHandle);
                    transformGizmo.DrawGizmoHandle(xyPlaneHandle);
                }
                else
                {
                    transformGizmo.DrawGizmoHandle(xyPlaneHandle);
                    transformGizmo.DrawGizmoHandle(yzPlaneHandle);
                }
            }
            private void DrawHorizontalAxisHandles()
            {
                if (transformGizmo.cameraVector.x > transformGizmo.cameraVector.z)
                {
                    transformGizmo.DrawGizmoHandle(zAxisHandle);
                    transformGizmo.DrawGizmoHandle(xAxisHandle);
                }
                else
                {
                    transformGizmo.DrawGizmoHandle(xAxisHandle);
                    transformGizmo.DrawGizmoHandle(zAxisHandle);
                }
            }

            /// <summary>
            /// With the camera above the gizmo (positive y offset), the horizontal axes are drawn
            /// first and the vertical planes last. From below, the y axis is drawn first and the
            /// horizontal plane last, so which handle lands on top depends on the side the camera
            /// is on.
            /// </summary>
            public void DrawGizmo()
            {
                if (transformGizmo.cameraVector.y > 0)
                {
                    DrawHorizontalAxisHandles();
                    transformGizmo.DrawGizmoHandle(yAxisHandle);
                    transformGizmo.DrawGizmoHandle(xzPlaneHandle);
                    DrawVerticalPlaneHandles();
                }
                else
                {
                    transformGizmo.DrawGizmoHandle(yAxisHandle);
                    DrawHorizontalAxisHandles();
                    DrawVerticalPlaneHandles();
                    transformGizmo.DrawGizmoHandle(xzPlaneHandle);
                }
            }

            /// <summary>
            /// Returns true so callers can stop scanning with a single return.
            /// </summary>
            private bool SetMouseOverHandle(GizmoHandle handle)
            {
                transformGizmo.mouseOverHandle = handle;
                return true;
            }

            /// <summary>
            /// Tests in the reverse of DrawVerticalPlaneHandles for the same x/z comparison, so the
            /// plane drawn on top is found first.
            /// </summary>
            private bool CheckMouseOverVerticlePlaneHandles()
            {
                if (transformGizmo.cameraVector.x > transformGizmo.cameraVector.z)
                {
                    if (xyPlaneHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(xyPlaneHandle);
                    }
                    if (yzPlaneHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(yzPlaneHandle);
                    }
                }
                else
                {
                    if (yzPlaneHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(yzPlaneHandle);
                    }
                    if (xyPlaneHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(xyPlaneHandle);
                    }
                }
                return false;
            }
            private bool CheckMouseOverHorizontalAxisHandles()
            {
                if (transformGizmo.cameraVector.x > transformGizmo.cameraVector.z)
                {
                    if (xAxisHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(xAxisHandle);
                    }
                    if (zAxisHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(zAxisHandle);
                    }
                }
                else
                {
                    if (zAxisHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(zAxisHandle);
                    }
                    if (xAxisHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(xAxisHandle);
                    }
                }
                return false;
            }

            /// <summary>
            /// Mirrors DrawGizmo in reverse for each camera side; for example, from above the
            /// vertical planes are drawn last, so they are tested first. Returns false when no
            /// handle is hovered.
            /// </summary>
            public bool CheckMouseOver()
            {
                if (transformGizmo.cameraVector.y > 0)
                {
                    if (CheckMouseOverVerticlePlaneHandles())
                    {
                        return true;
                    }
                    if (xzPlaneHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(xzPlaneHandle);
                    }
                    if (yAxisHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(yAxisHandle);
                    }
                    if (CheckMouseOverHorizontalAxisHandles())
                    {
                        return true;
                    }
                }
                else
                {
                    if (xzPlaneHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(xzPlaneHandle);
                    }
                    if (CheckMouseOverVerticlePlaneHandles())
                    {
                        return true;
                    }
                    if (CheckMouseOverHorizontalAxisHandles())
                    {
                        return true;
                    }
                    if (yAxisHandle.IsMouseOver)
                    {
                        return SetMouseOverHandle(yAxisHandle);
                    }
                }
                return false;
            }

            private class MoveGizmoAxisHandle : GizmoHandle
            {
                private readonly TransformGizmo transformGizmo;
                private readonly Line line;
                private readonly Color color;
                private readonly Cone head;

                public MoveGizmoAxisHandle(TransformGizmo transformGizmo, Line line, Color color)
                {
                    this.transformGizmo = transformGizmo;
                    this.line = line;
                    this.color = color;
                    // The arrow head is a cone whose base circle sits at the line's current end
                    // point and whose tip is 1.2 times as far out, with radius 0.1. With the end
                    // at (1,0,0), the cone spans (1,0,0) to (1.2,0,0).
                    this.head = new Cone(line.vertices[1] * 1.2f, line.vertices[1], 0.1);
                }

                public override void DrawHandle(bool isMouseOver = false)
                {
                    var origin = transformGizmo.transform.position;
                    // Scales and moves the line and cone to the gizmo's origin before drawing, so
                    // the arrow keeps a constant on-screen length.
                    line.UpdatePosition(transformGizmo.gizmoSize, origin);
                    head.UpdatePosition(transformGizmo.gizmoSize, origin);
                    var drawingColor = IsGrabbed ? Color.magenta : isMouseOver ? Color.yellow : color;
                    Draw.Line(line, drawingColor);
                    Draw.Triangles(head.vertices, drawingColor);
                }

                /// <summary>
                /// Tests the mouse against the screen projections of the line's end points, which
                /// hold their values from the latest draw.
                /// </summary>
                public override bool IsMouseOver => Geometry.Between(Input.mousePosition,
                    transformGizmo.gizmoCamera.WorldToScreenPoint(line.vertices[0]),
                    transformGizmo.gizmoCamera.WorldToScreenPoint(line.vertices[1]),
                    threshold: 2.0);

                public override void Grab()
                {
                    IsGrabbed = true;
                    // The new interaction captures the transform's pose now, and Click later sends
                    // it together with the final pose.
                    Singleton<MouseController>.Instance.StartInteraction(new MoveTransformAxisInteraction(transformGizmo, line.Axis), false);
                }

                public override void Ungrab()
                {
                    IsGrabbed = false;
                }
            }

            private class MoveGizmoPlanarHandle : GizmoHandle
            {
                private readonly TransformGizmo transformGizmo;
                private readonly Quad quad;
                private readonly Color color;

                public MoveGizmoPlanarHandle(TransformGizmo transformGizmo, Quad quad, Color color)
                {
                    this.transformGizmo = transformGizmo;
                    this.quad = quad;
                    this.color = color;
                }

                public override void DrawHandle(bool isMouseOver = false)
                {
                    var drawingColor = IsGrabbed ? Color.magenta : isMouseOver ? Color.yellow : color;
                    quad.UpdatePosition(transformGizmo.gizmoSize, transformGizmo.transform.position);
                    Draw.Quad(quad, drawingColor);
                }

                /// <summary>
                /// Uses the drawn square's opposite corners 0 and 2, projected to screen.
                /// </summary>
                public override bool IsMouseOver => Geometry.Inside(Input.mousePosition,
                    transformGizmo.gizmoCamera.WorldToScreenPoint(quad.vertices[0]),
                    transformGizmo.gizmoCamera.WorldToScreenPoint(quad.vertices[2]),
                    threshold: 2.0);

                public override void Grab()
                {
                    IsGrabbed = true;
                    // quad.Plane is taken from the corners as last drawn, so the drag plane passes
                    // through the gizmo origin in the handle's orientation.
                    Singleton<MouseController>.Instance.StartInteraction(new MoveTransformPlaneInteraction(transformGizmo, quad.Plane), false);
                }

                public override void Ungrab()
                {
                    IsGrabbed = false;
                }
            }
        }
    }
}
