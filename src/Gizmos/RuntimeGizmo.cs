/*
 * Base for gizmos drawn with GL at a constant on-screen size. Each frame, Update stores the vector
 * from the gizmo to its camera and the world length that spans Size pixels. OnRenderObject then
 * binds the line material before the subclass draws.
 */
using UnityEngine;

namespace EyeSim.Gizmos
{
    public static class RuntimeGizmos
    {
        public enum HandlePlanes
        {
            X,
            Y,
            Z,
            XY,
            XZ,
            YZ
        }

        public const float Size = 80;

        public static Material lineMaterial { get; } = new Material(Shader.Find("Gizmos/Lines"));
    }

    public abstract class RuntimeGizmo : MonoBehaviour
    {
        [Header("Target Camera")]
        [SerializeField] protected Camera gizmoCamera;

        protected abstract void DrawGizmo();
        protected float gizmoSize { get; private set; }
        protected Vector3 cameraVector { get; private set; }

        private void GetGizmoSize()
        {
            // d is the gizmo's depth along the camera's forward axis. The two screen points lie
            // one world unit apart sideways at that depth, so their distance is pixels per unit.
            // For example, 400 pixels per unit gives 80 / 400 = 0.2; Max avoids dividing by zero.
            var d = Vector3.Dot(transform.position - gizmoCamera.transform.position, gizmoCamera.transform.TransformDirection(new Vector3(0, 0, 1)));

            var wp0 = gizmoCamera.WorldToScreenPoint(gizmoCamera.transform.position + gizmoCamera.transform.TransformDirection(new Vector3(0, 0, d)));
            var wp1 = gizmoCamera.WorldToScreenPoint(gizmoCamera.transform.position + gizmoCamera.transform.TransformDirection(new Vector3(1, 0, d)));

            var distance = (wp0 - wp1).magnitude;

            gizmoSize = RuntimeGizmos.Size / Mathf.Max(distance, 0.0001f);
        }

        protected virtual void Update()
        {
            cameraVector = gizmoCamera.transform.position - transform.position;
            GetGizmoSize();
        }

        protected void OnRenderObject()
        {
            RuntimeGizmos.lineMaterial.SetPass(0);
            DrawGizmo();
        }
    }
}
