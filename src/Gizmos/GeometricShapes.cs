/*
 * Describes gizmo shapes as a list of base vertices plus a derived list of placed vertices.
 * UpdatePosition recomputes the placed vertices as offset + base × scale. The handles call it on
 * each draw with the gizmo's origin and size, and the draw and hover code then reads the placed
 * vertices. Line, Quad and Triangle check their vertex counts, Quad exposes the plane through its
 * corners, and Cone builds a triangle list for an arrow head.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Gizmos
{
    public class Cone : GeometricShape
    {
        /// <summary>
        /// Builds one triangle per step from the current rim point, the next rim point and the tip.
        /// The default 8 points give 24 vertices, and each step turns 360 / 8 = 45 degrees about
        /// the tip-to-centre direction.
        /// </summary>
        private static List<Vector3> CalculateCirclePoints(Vector3 tip, Vector3 centre, double radius, int points = 8)
        {
            var lineDir = tip - centre;
            // Starts from a rim direction of length radius; the seed switches to Vector3.left when
            // the axis points straight up.
            var dir = Vector3.ProjectOnPlane(Mathf.Approximately(Vector3.Angle(Vector3.up, lineDir), 0) ? Vector3.left : Vector3.up, centre).normalized * (float)radius;
            var angle = 360f / points;
            var vertices = new List<Vector3>();
            for (var i = 0; i < points; i++)
            {
                vertices.Add(dir + centre);
                dir = Quaternion.AngleAxis(angle, lineDir) * dir;
                vertices.Add(dir + centre);
                vertices.Add(tip);
            }

            return vertices;
        }

        public Cone(Vector3 tip, Vector3 baseCentre, double radius) : base(CalculateCirclePoints(tip, baseCentre, radius))
        {

        }
    }

    public abstract class GeometricShape
    {
        /// <summary>
        /// The list constructor keeps the caller's list here rather than a copy; UpdatePosition and
        /// the scale operators derive the placed vertices from it.
        /// </summary>
        public readonly List<Vector3> baseVertices;
        public List<Vector3> vertices { get; private set; }
        protected float scale;
        protected Vector3 offset;

        protected GeometricShape()
        {
            offset = Vector3.zero;
            scale = 1;
        }

        /// <summary>
        /// The placed vertices start as a copy equal to the base, which matches the initial offset
        /// of zero and scale of one.
        /// </summary>
        protected GeometricShape(List<Vector3> vertices)
        {
            baseVertices = vertices;
            this.vertices = new List<Vector3>(vertices);
            offset = Vector3.zero;
            scale = 1;
        }

        protected GeometricShape(GeometricShape other)
        {
            baseVertices = new List<Vector3>(other.baseVertices);
            vertices = new List<Vector3>(other.vertices);
            scale = other.scale;
            offset = other.offset;
        }

        /// <summary>
        /// Rebuilds only when the offset or scale changed; for example, base (1,0,0) with scale 50
        /// and offset (2,0,0) gives (52,0,0).
        /// </summary>
        public void UpdatePosition(float scale, Vector3 offset)
        {
            if (!this.offset.Equals(offset) || !Mathf.Approximately(this.scale, scale))
            {
                this.offset = offset;
                this.scale = scale;
                for (var i = 0; i < vertices.Count; i++)
                {
                    vertices[i] = offset + (baseVertices[i] * scale);
                }
            }
        }
    }

    public class Line : GeometricShape
    {
        public readonly Vector3 vector;
        public readonly Geometry.Axis Axis;

        public Line(List<Vector3> vertices, Geometry.Axis axis = Geometry.Axis.None) : base(vertices)
        {
            if (vertices.Count != 2)
            {
                throw new ArgumentOutOfRangeException("An axis must have exactly 2 vertices");
            }

            // The second vertex minus the first, for example (1,0,0) for Line.X.
            vector = vertices[1] - vertices[0];
            Axis = axis;
        }

        public Line(Line other) : base(other)
        {
            vector = other.vector;
            Axis = other.Axis;
        }

        public static readonly Line X = new Line(new List<Vector3> { Vector3.zero, Vector3.right }, Geometry.Axis.X);
        public static readonly Line Y = new Line(new List<Vector3> { Vector3.zero, Vector3.up }, Geometry.Axis.Y);
        public static readonly Line Z = new Line(new List<Vector3> { Vector3.zero, Vector3.forward }, Geometry.Axis.Z);

        /// <summary>
        /// Scales this line's base vertices in place, refreshes its placed vertices with the
        /// current offset and scale, and returns the same instance.
        /// </summary>
        public static Line operator *(Line axis, double factor)
        {
            axis.baseVertices[0] *= (float)factor;
            axis.baseVertices[1] *= (float)factor;
            axis.vertices[0] = axis.offset + (axis.baseVertices[0] * axis.scale);
            axis.vertices[1] = axis.offset + (axis.baseVertices[1] * axis.scale);
            return axis;
        }
    }

    public class Quad : GeometricShape
    {
        /// <summary>
        /// Unit squares lying in the named coordinate plane with one corner at the origin; the
        /// vertices run round the edge, so indices 0 and 2 are opposite corners.
        /// </summary>
        public static readonly Quad XY = new(new List<Vector3>()
        {
            Vector3.zero,
            new Vector3(1, 0, 0),
            new Vector3(1, 1, 0),
            new Vector3(0, 1, 0)
        });
        public static readonly Quad XZ = new(new List<Vector3>()
        {
            Vector3.zero,
            new Vector3(1, 0, 0),
            new Vector3(1, 0, 1),
            new Vector3(0, 0, 1)

        });
        public static readonly Quad YZ = new(new List<Vector3>()
        {
            Vector3.zero,
            new Vector3(0, 1, 0),
            new Vector3(0, 1, 1),
            new Vector3(0, 0, 1)
        });

        /// <summary>
        /// The plane through the first three placed vertices, so it follows the latest
        /// UpdatePosition.
        /// </summary>
        public Plane Plane => new Plane(vertices[0], vertices[1], vertices[2]);

        public Quad(List<Vector3> vertices) : base(vertices)
        {
            if (vertices.Count != 4)
            {
                throw new ArgumentOutOfRangeException(nameof(vertices), "Must provide exactly 4 vertices top Quad");
            }
        }

        public Quad(Quad other) : base(other)
        {

        }

        /// <summary>
        /// Returns a scaled copy and leaves the operand unchanged; Quad.XZ * 0.25 gives a square
        /// with sides of 0.25.
        /// </summary>
        public static Quad operator *(Quad quad, double factor)
        {
            var newQuad = new Quad(quad);
            for (var i = 0; i < quad.baseVertices.Count; i++)
            {
                newQuad.baseVertices[i] *= (float)factor;
                newQuad.vertices[i] = newQuad.offset + (newQuad.baseVertices[i] * newQuad.scale);
            }

            return newQuad;
        }
    }

    public class Triangle : GeometricShape
    {
        public Triangle(List<Vector3> vertices) : base(vertices)
        {
            if (vertices.Count != 3)
            {
                throw new ArgumentOutOfRangeException(nameof(vertices), "Must provide exactly 3 vertices to Triangle");
            }
        }
    }
}
