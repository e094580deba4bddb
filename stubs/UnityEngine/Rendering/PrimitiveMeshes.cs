// Stand-in plumbing for the engine's built-in primitive meshes (UnityEngine): unit Cube, Sphere, Capsule, Cylinder, Plane and Quad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PrimitiveMeshes
    {
        /// <summary>
        /// Vertex counts differ from the engine's built-in meshes: this sphere has 17 x 25 = 425
        /// vertices against the engine's 515, the capsule 18 x 25 = 450 against 550 and the
        /// cylinder 102 against 88, while the cube, plane and quad match at 24, 121 and 4.
        /// </summary>
        private const int Segments = 24; // around the y axis
        private const int Rings = 16;    // pole to pole

        public static Mesh Build(PrimitiveType type)
        {
            var b = new Builder();
            switch (type)
            {
                case PrimitiveType.Cube: Cube(b); break;
                case PrimitiveType.Sphere: Sphere(b); break;
                case PrimitiveType.Capsule: Capsule(b); break;
                case PrimitiveType.Cylinder: Cylinder(b); break;
                case PrimitiveType.Plane: Plane(b); break;
                case PrimitiveType.Quad: Quad(b); break;
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
            return b.ToMesh(type.ToString());
        }

        // A 1x1x1 cube centred on the origin, four vertices per face.
        private static void Cube(Builder b)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    Vector3 n = Axis(axis, sign), u = Axis((axis + 1) % 3, 1), v = Axis((axis + 2) % 3, 1);
                    Vector3 c = n * 0.5f;
                    int i0 = b.Add(c - u * 0.5f - v * 0.5f, n, new Vector2(0, 0));
                    int i1 = b.Add(c + u * 0.5f - v * 0.5f, n, new Vector2(1, 0));
                    int i2 = b.Add(c + u * 0.5f + v * 0.5f, n, new Vector2(1, 1));
                    int i3 = b.Add(c - u * 0.5f + v * 0.5f, n, new Vector2(0, 1));
                    b.Quad(i0, i1, i2, i3);
                }
            }
        }

        // A UV sphere of radius 0.5.
        private static void Sphere(Builder b)
        {
            var rings = new List<(float theta, float yOffset)>();
            for (int r = 0; r <= Rings; r++) rings.Add(((float)Math.PI * r / Rings, 0f));
            Lathe(b, rings, 0.5f, 1f);
        }

        // A capsule along y: radius 0.5, height 2 (hemispheres centred at y = +-0.5).
        private static void Capsule(Builder b)
        {
            var rings = new List<(float theta, float yOffset)>();
            int half = Rings / 2;
            for (int r = 0; r <= half; r++) rings.Add(((float)Math.PI * r / Rings, 0.5f));
            for (int r = half; r <= Rings; r++) rings.Add(((float)Math.PI * r / Rings, -0.5f));
            Lathe(b, rings, 0.5f, 2f);
        }

        // Rings of a sphere of the given radius, each shifted by its y offset; normals are the sphere's.
        private static void Lathe(Builder b, List<(float theta, float yOffset)> rings, float radius, float height)
        {
            int start = b.Count;
            foreach (var (theta, yOffset) in rings)
            {
                for (int s = 0; s <= Segments; s++)
                {
                    float phi = 2f * (float)Math.PI * s / Segments;
                    var n = new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta),
                                        (float)(Math.Sin(theta) * Math.Sin(phi)));
                    Vector3 p = n * radius + new Vector3(0, yOffset, 0);
                    b.Add(p, n, new Vector2((float)s / Segments, p.y / height + 0.5f));
                }
            }
            for (int r = 0; r + 1 < rings.Count; r++)
            {
                for (int s = 0; s < Segments; s++)
                {
                    int a = start + r * (Segments + 1) + s, c = a + Segments + 1;
                    b.Quad(a, a + 1, c + 1, c);
                }
            }
        }

        // A cylinder along y: radius 0.5, height 2, with capped ends.
        private static void Cylinder(Builder b)
        {
            int start = b.Count;
            for (int s = 0; s <= Segments; s++)
            {
                float phi = 2f * (float)Math.PI * s / Segments;
                var n = new Vector3((float)Math.Cos(phi), 0, (float)Math.Sin(phi));
                b.Add(n * 0.5f + new Vector3(0, -1, 0), n, new Vector2((float)s / Segments, 0));
                b.Add(n * 0.5f + new Vector3(0, 1, 0), n, new Vector2((float)s / Segments, 1));
            }
            for (int s = 0; s < Segments; s++)
            {
                int a = start + 2 * s;
                b.Quad(a, a + 2, a + 3, a + 1);
            }
            for (int sign = -1; sign <= 1; sign += 2)
            {
                var n = new Vector3(0, sign, 0);
                int centre = b.Add(new Vector3(0, sign, 0), n, new Vector2(0.5f, 0.5f));
                int ring = b.Count;
                for (int s = 0; s <= Segments; s++)
                {
                    float phi = 2f * (float)Math.PI * s / Segments;
                    float x = (float)Math.Cos(phi), z = (float)Math.Sin(phi);
                    b.Add(new Vector3(x * 0.5f, sign, z * 0.5f), n, new Vector2(x * 0.5f + 0.5f, z * 0.5f + 0.5f));
                }
                for (int s = 0; s < Segments; s++) b.Triangle(centre, ring + s, ring + s + 1);
            }
        }

        // A 10x10 plane on XZ, facing +y, in 10x10 cells.
        private static void Plane(Builder b)
        {
            const int cells = 10;
            var n = new Vector3(0, 1, 0);
            for (int j = 0; j <= cells; j++)
                for (int i = 0; i <= cells; i++)
                    b.Add(new Vector3(i - 5f, 0, j - 5f), n, new Vector2((float)i / cells, (float)j / cells));
            for (int j = 0; j < cells; j++)
            {
                for (int i = 0; i < cells; i++)
                {
                    int a = j * (cells + 1) + i, c = a + cells + 1;
                    b.Quad(a, a + 1, c + 1, c);
                }
            }
        }

        // A 1x1 quad on XY, facing -z.
        private static void Quad(Builder b)
        {
            var n = new Vector3(0, 0, -1);
            int i0 = b.Add(new Vector3(-0.5f, -0.5f, 0), n, new Vector2(0, 0));
            int i1 = b.Add(new Vector3(0.5f, -0.5f, 0), n, new Vector2(1, 0));
            int i2 = b.Add(new Vector3(0.5f, 0.5f, 0), n, new Vector2(1, 1));
            int i3 = b.Add(new Vector3(-0.5f, 0.5f, 0), n, new Vector2(0, 1));
            b.Quad(i0, i1, i2, i3);
        }

        private static Vector3 Axis(int axis, int sign) =>
            axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);

        private sealed class Builder
        {
            private readonly List<Vector3> verts = new List<Vector3>();
            private readonly List<Vector3> norms = new List<Vector3>();
            private readonly List<Vector2> uvs = new List<Vector2>();
            private readonly List<int> tris = new List<int>();

            public int Count => verts.Count;

            public int Add(Vector3 p, Vector3 n, Vector2 uv)
            {
                verts.Add(p);
                norms.Add(n);
                uvs.Add(uv);
                return verts.Count - 1;
            }

            public void Quad(int a, int b, int c, int d)
            {
                Triangle(a, b, c);
                Triangle(a, c, d);
            }

            // Wound so that Cross(b - a, c - a) points along the vertices' normals (the engine's front face);
            // degenerate triangles (at the poles) are dropped.
            public void Triangle(int a, int b, int c)
            {
                Vector3 face = Mesh.Cross(verts[b] - verts[a], verts[c] - verts[a]);
                if (face.x * face.x + face.y * face.y + face.z * face.z < 1e-12f) return;
                Vector3 n = norms[a] + norms[b] + norms[c];
                if (face.x * n.x + face.y * n.y + face.z * n.z >= 0)
                    tris.AddRange(new[] { a, b, c });
                else
                    tris.AddRange(new[] { a, c, b });
            }

            public Mesh ToMesh(string name)
            {
                var mesh = new Mesh
                {
                    name = name,
                    vertices = verts.ToArray(),
                    normals = norms.ToArray(),
                    uv = uvs.ToArray(),
                };
                mesh.triangles = tris.ToArray();
                return mesh;
            }
        }
    }
}
