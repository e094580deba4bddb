// Stand-in for the engine's Renderer and MeshRenderer (UnityEngine): materials (with per-renderer instances) and world bounds; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        // The first material, copied for this renderer on first access, as the engine does.
        public Material material
        {
            get => m_Materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        private Material Instance(int i)
        {
            Material shared = m_Materials[i];
            // A copy this renderer made is not copied again (a clone of the renderer makes its own).
            if (shared == null || ReferenceEquals(shared.instanceOwner, this)) return shared;
            var copy = new Material(shared) { name = shared.name + " (Instance)", instanceOwner = this };
            m_Materials[i] = copy;
            return copy;
        }

        // World-space axis-aligned bounds of what this renderer would draw.
        public Bounds bounds
        {
            get
            {
                if (TryGetLocalBounds(out Bounds local)) return LocalToWorld(local);
                if (TryGetWorldPoints(out List<Vector3> points) && points.Count > 0) return Enclose(points);
                return new Bounds(transform.position, Vector3.zero);
            }
        }

        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            local = mesh != null ? mesh.bounds : default;
            return mesh != null;
        }

        internal virtual bool TryGetWorldPoints(out List<Vector3> points)
        {
            points = null;
            return false;
        }

        private Bounds LocalToWorld(Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            var corners = new List<Vector3>(8);
            for (int i = 0; i < 8; i++)
            {
                var p = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x),
                                    c.y + ((i & 2) != 0 ? e.y : -e.y),
                                    c.z + ((i & 4) != 0 ? e.z : -e.z));
                corners.Add(transform.TransformPoint(p));
            }
            return Enclose(corners);
        }

        internal static Bounds Enclose(List<Vector3> points)
        {
            Vector3 min = points[0], max = points[0];
            foreach (Vector3 p in points)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    /// <summary>
    /// Adds nothing to Renderer here, whereas Unity's MeshRenderer also has members of its own,
    /// such as additionalVertexStreams.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
