// Stand-in for the OBJ import package's OBJLoader (Dummiesman): reads a Wavefront .obj file into a GameObject with one child mesh per group.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Dummiesman
{
    /// <summary>
    /// Reads a Wavefront .obj file into a GameObject with one child mesh per o/g group, each group
    /// building its own vertices from the distinct v/vt/vn index triples its faces use. In this
    /// stub every child gets the same default material, unlike Dummiesman's loader, which loads the
    /// .mtl library named by mtllib and gives faces the materials their usemtl lines name.
    /// </summary>
    public class OBJLoader
    {
        // Reads v, vn, vt, f (polygons as triangle fans; 1-based or negative indices; v, v/vt, v//vn, v/vt/vn)
        // and o/g groups; materials are ignored. Positions and normals have x negated and the winding is flipped,
        // to go from the file's right-handed frame to the engine's left-handed one.
        public GameObject Load(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("OBJ file not found.", path);

            var positions = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var groups = new List<Group>();
            Group current = null;

            int lineNumber = 0;
            foreach (string raw in File.ReadLines(path))
            {
                lineNumber++;
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Keywords not listed here, among them mtllib, usemtl and s, fall through and are
                // skipped, so material and smoothing lines have no effect in this stub.
                switch (parts[0])
                {
                    case "v":
                        positions.Add(new Vector3(-Float(parts, 1, lineNumber), Float(parts, 2, lineNumber), Float(parts, 3, lineNumber)));
                        break;
                    case "vn":
                        normals.Add(new Vector3(-Float(parts, 1, lineNumber), Float(parts, 2, lineNumber), Float(parts, 3, lineNumber)));
                        break;
                    case "vt":
                        uvs.Add(new Vector2(Float(parts, 1, lineNumber), parts.Length > 2 ? Float(parts, 2, lineNumber) : 0f));
                        break;
                    case "o":
                    case "g":
                        string groupName = parts.Length > 1 ? string.Join(" ", parts, 1, parts.Length - 1) : "default";
                        current = groups.Find(g => g.Name == groupName);
                        if (current == null) groups.Add(current = new Group(groupName));
                        break;
                    case "f":
                        if (current == null)
                        {
                            current = groups.Find(g => g.Name == "default");
                            if (current == null) groups.Add(current = new Group("default"));
                        }
                        var corners = new List<int>();
                        for (int i = 1; i < parts.Length; i++)
                            corners.Add(current.Corner(parts[i], positions, normals, uvs, lineNumber));
                        // A fan, wound the other way round for the mirrored frame.
                        for (int i = 1; i + 1 < corners.Count; i++)
                            current.Triangles.AddRange(new[] { corners[0], corners[i + 1], corners[i] });
                        break;
                }
            }

            var root = new GameObject(Path.GetFileNameWithoutExtension(path));
            Material material = OBJLoaderHelper.DefaultMaterial;
            if (material == null) material = new Material(Shader.Find("Standard"));
            foreach (Group group in groups)
            {
                if (group.Triangles.Count == 0) continue;
                var child = new GameObject(group.Name);
                child.transform.SetParent(root.transform, false);
                child.AddComponent<MeshFilter>().sharedMesh = group.ToMesh();
                child.AddComponent<MeshRenderer>().sharedMaterial = material;
            }
            return root;
        }

        private static float Float(string[] parts, int index, int lineNumber)
        {
            if (index >= parts.Length ||
                !float.TryParse(parts[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                throw new InvalidDataException($"OBJ line {lineNumber}: expected a number after '{parts[0]}'.");
            return value;
        }

        // One o/g group: its own vertices, one per distinct v/vt/vn combination.
        private sealed class Group
        {
            public readonly string Name;
            public readonly List<int> Triangles = new List<int>();
            private readonly Dictionary<(int, int, int), int> corners = new Dictionary<(int, int, int), int>();
            private readonly List<Vector3> positions = new List<Vector3>();
            private readonly List<Vector3> normals = new List<Vector3>();
            private readonly List<Vector2> uvs = new List<Vector2>();
            private bool missingNormals;

            public Group(string name) => Name = name;

            public int Corner(string token, List<Vector3> v, List<Vector3> vn, List<Vector2> vt, int lineNumber)
            {
                string[] ids = token.Split('/');
                int p = Index(ids[0], v.Count, lineNumber);
                int t = ids.Length > 1 && ids[1].Length > 0 ? Index(ids[1], vt.Count, lineNumber) : -1;
                int n = ids.Length > 2 && ids[2].Length > 0 ? Index(ids[2], vn.Count, lineNumber) : -1;
                if (corners.TryGetValue((p, t, n), out int vertex)) return vertex;
                vertex = positions.Count;
                positions.Add(v[p]);
                uvs.Add(t >= 0 ? vt[t] : Vector2.zero);
                normals.Add(n >= 0 ? vn[n] : Vector3.zero);
                if (n < 0) missingNormals = true;
                corners[(p, t, n)] = vertex;
                return vertex;
            }

            // 1-based, or negative counting back from the last one read so far.
            private static int Index(string s, int count, int lineNumber)
            {
                if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                    throw new InvalidDataException($"OBJ line {lineNumber}: bad index '{s}'.");
                int index = i > 0 ? i - 1 : count + i;
                if (i == 0 || index < 0 || index >= count)
                    throw new InvalidDataException($"OBJ line {lineNumber}: index {i} is out of range.");
                return index;
            }

            public Mesh ToMesh()
            {
                var mesh = new Mesh
                {
                    name = Name,
                    vertices = positions.ToArray(),
                    normals = normals.ToArray(),
                    uv = uvs.ToArray(),
                };
                mesh.triangles = Triangles.ToArray();
                if (missingNormals) mesh.RecalculateNormals();
                mesh.RecalculateBounds();
                return mesh;
            }
        }
    }
}
