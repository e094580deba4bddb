// Stand-in for the engine's Mesh (UnityEngine): vertices, normals, uv, sub-mesh triangles and bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] verts = Array.Empty<Vector3>();
        private Vector3[] norms = Array.Empty<Vector3>();
        private Vector2[] uvs = Array.Empty<Vector2>();
        private List<int[]> subMeshes = new List<int[]> { Array.Empty<int>() };
        private Bounds meshBounds;
        // The filter whose mesh getter made this copy.
        internal MeshFilter instanceOwner;

        public Mesh()
        {
            name = "";
        }

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            // No size limit here, unlike the engine, whose default 16-bit index format rejects
            // more than 65535 vertices with an error.
            set => verts = value == null ? Array.Empty<Vector3>() : (Vector3[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])norms.Clone();
            // Any length is kept here, unlike the engine, which logs an error and ignores normals
            // whose length differs from the vertex count.
            set => norms = value == null ? Array.Empty<Vector3>() : (Vector3[])value.Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])uvs.Clone();
            // Any length is kept here too, where the engine rejects uv whose length differs from
            // the vertex count.
            set => uvs = value == null ? Array.Empty<Vector2>() : (Vector2[])value.Clone();
        }

        // All sub-meshes' triangles in order; setting makes one sub-mesh and recalculates the bounds.
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] s in subMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                if (!ValidIndices(value)) return;
                subMeshes = new List<int[]> { (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                value = Math.Max(0, value);
                while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value) subMeshes.Add(Array.Empty<int>());
            }
        }

        public Bounds bounds { get => meshBounds; set => meshBounds = value; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                meshBounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            meshBounds = Renderer.Enclose(new List<Vector3>(verts));
        }

        // Per vertex, the normalised sum of the normals of the triangles that use it (area-weighted).
        public void RecalculateNormals()
        {
            var sum = new Vector3[verts.Length];
            foreach (int[] tris in subMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                    Vector3 n = Cross(b - a, c - a);
                    sum[tris[i]] += n;
                    sum[tris[i + 1]] += n;
                    sum[tris[i + 2]] += n;
                }
            }
            for (int i = 0; i < sum.Length; i++) sum[i] = Normalised(sum[i]);
            norms = sum;
        }

        // The copy that MeshFilter.mesh hands out ("<name> Instance").
        internal Mesh Copy()
        {
            var m = new Mesh
            {
                name = name + " Instance",
                verts = (Vector3[])verts.Clone(),
                norms = (Vector3[])norms.Clone(),
                uvs = (Vector2[])uvs.Clone(),
                meshBounds = meshBounds,
            };
            m.subMeshes = new List<int[]>();
            foreach (int[] s in subMeshes) m.subMeshes.Add((int[])s.Clone());
            return m;
        }

        // The unit mesh of a primitive, shared by every primitive of that type as the engine's built-in meshes are.
        private static readonly Dictionary<PrimitiveType, Mesh> primitives = new Dictionary<PrimitiveType, Mesh>();

        internal static Mesh CreatePrimitiveMesh(PrimitiveType type)
        {
            if (!primitives.TryGetValue(type, out Mesh mesh) || mesh == null)
            {
                mesh = PrimitiveMeshes.Build(type);
                primitives[type] = mesh;
            }
            return mesh;
        }

        private bool ValidIndices(int[] tris)
        {
            if (tris == null) tris = Array.Empty<int>();
            foreach (int i in tris)
            {
                if (i < 0 || i >= verts.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return false;
                }
            }
            if (tris.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return false;
            }
            return true;
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        internal static Vector3 Normalised(Vector3 v)
        {
            float len = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return len > 1e-12f ? new Vector3(v.x / len, v.y / len, v.z / len) : Vector3.zero;
        }
    }
}
