// Stand-in for the engine's LineRenderer (UnityEngine): positions, widths and colours held; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> m_Positions = new List<Vector3>();
        [SerializeField] private float m_StartWidth = 1f, m_EndWidth = 1f;
        [SerializeField] private bool m_UseWorldSpace = true, m_Loop;

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                value = Math.Max(0, value);
                if (value < m_Positions.Count) m_Positions.RemoveRange(value, m_Positions.Count - value);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        /// <summary>
        /// An index outside 0..positionCount-1 throws ArgumentOutOfRangeException here, unlike the
        /// engine, which logs an out-of-bounds error instead.
        /// </summary>
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = default;
            return false;
        }

        internal override bool TryGetWorldPoints(out List<Vector3> points)
        {
            points = new List<Vector3>(m_Positions.Count);
            foreach (Vector3 p in m_Positions) points.Add(m_UseWorldSpace ? p : transform.TransformPoint(p));
            return true;
        }
    }
}
