// Stand-in for the engine's Camera (UnityEngine): its settings, real projection maths, and a Render that only clears the target and raises the camera messages (no geometry is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredShading = 3 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private float m_Depth;
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private bool m_AllowHDR = true;
        [SerializeField] private bool m_AllowMSAA = true;
        [SerializeField] private bool m_UseOcclusionCulling = true;
        [SerializeField] private DepthTextureMode m_DepthTextureMode = DepthTextureMode.None;
        [SerializeField] private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
        [SerializeField] private bool m_HasAspect;
        [SerializeField] private float m_Aspect = 1f;
        [SerializeField] private bool m_HasProjection;
        [SerializeField] private Matrix4x4 m_Projection;
        [SerializeField] private bool m_HasWorldToCamera;
        [SerializeField] private Matrix4x4 m_WorldToCamera;

        private readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        private bool rendering;

        // ---- Settings ----

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public bool allowHDR { get => m_AllowHDR; set => m_AllowHDR = value; }
        public bool allowMSAA { get => m_AllowMSAA; set => m_AllowMSAA = value; }
        public bool useOcclusionCulling { get => m_UseOcclusionCulling; set => m_UseOcclusionCulling = value; }
        public DepthTextureMode depthTextureMode { get => m_DepthTextureMode; set => m_DepthTextureMode = value; }
        public RenderingPath renderingPath { get => m_RenderingPath; set => m_RenderingPath = value; }

        // The size of what the camera draws into: its target texture, else the screen.
        private void TargetSize(out int w, out int h)
        {
            if (m_TargetTexture != null)
            {
                w = m_TargetTexture.width;
                h = m_TargetTexture.height;
            }
            else
            {
                w = Screen.width;
                h = Screen.height;
            }
        }

        // The viewport rect in target pixels (bottom-left origin).
        public Rect pixelRect
        {
            get
            {
                TargetSize(out int w, out int h);
                return Rect.MinMaxRect(Mathf.Clamp01(m_Rect.xMin) * w, Mathf.Clamp01(m_Rect.yMin) * h,
                                       Mathf.Clamp01(m_Rect.xMax) * w, Mathf.Clamp01(m_Rect.yMax) * h);
            }
            set
            {
                TargetSize(out int w, out int h);
                m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);

        // Width over height of the viewport unless set; ResetAspect goes back to that.
        public float aspect
        {
            get
            {
                if (m_HasAspect) return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set
            {
                m_Aspect = value;
                m_HasAspect = true;
            }
        }

        // OpenGL-style projection (view space looks down -Z, clip z in [-1, 1]); fieldOfView is the vertical angle.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_HasProjection) return m_Projection;
                if (m_Orthographic)
                {
                    float s = m_OrthographicSize, a = aspect;
                    return Matrix4x4.Ortho(-s * a, s * a, -s, s, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
            set
            {
                m_Projection = value;
                m_HasProjection = true;
            }
        }

        // World to view space: the camera's pose (scale ignored) with z flipped, so the camera looks down -Z.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_HasWorldToCamera) return m_WorldToCamera;
                Transform t = transform;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.Rotate(Quaternion.Inverse(t.rotation))
                       * Matrix4x4.Translate(-t.position);
            }
            set
            {
                m_WorldToCamera = value;
                m_HasWorldToCamera = true;
            }
        }

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        // ---- Projection: viewport (0..1 over the camera rect), screen (pixels, bottom-left), z in world units ----

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w;
            if (Math.Abs(w) < 1e-20f) w = w < 0f ? -1e-20f : 1e-20f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f,
                               r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        // The view-space points on the near and far planes under a viewport point.
        private void NearFar(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            near = Unproject(inv, x, y, -1f);
            far = Unproject(inv, x, y, 1f);
        }

        private static Vector3 Unproject(Matrix4x4 inverseProjection, float x, float y, float z)
        {
            Vector4 v = inverseProjection * new Vector4(x, y, z, 1f);
            float w = Math.Abs(v.w) < 1e-20f ? 1e-20f : v.w;
            return new Vector3(v.x / w, v.y / w, v.z / w);
        }

        // A world ray from the near plane through the point, as the engine gives.
        public Ray ViewportPointToRay(Vector3 position)
        {
            NearFar(position, out Vector3 near, out Vector3 far);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 origin = toWorld.MultiplyPoint3x4(near);
            return new Ray(origin, (toWorld.MultiplyPoint3x4(far) - origin).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // ---- Command buffers: held, never executed ----

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
                commandBuffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }

        public void RemoveAllCommandBuffers() => commandBuffers.Clear();

        // ---- Copying ----

        // Every setting, the transform's pose and the layer, as the engine's CopyFrom does (enabled too).
        public void CopyFrom(Camera other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            m_FieldOfView = other.m_FieldOfView;
            m_NearClipPlane = other.m_NearClipPlane;
            m_FarClipPlane = other.m_FarClipPlane;
            m_Orthographic = other.m_Orthographic;
            m_OrthographicSize = other.m_OrthographicSize;
            m_ClearFlags = other.m_ClearFlags;
            m_BackgroundColor = other.m_BackgroundColor;
            m_CullingMask = other.m_CullingMask;
            m_Depth = other.m_Depth;
            m_TargetTexture = other.m_TargetTexture;
            m_Rect = other.m_Rect;
            m_AllowHDR = other.m_AllowHDR;
            m_AllowMSAA = other.m_AllowMSAA;
            m_UseOcclusionCulling = other.m_UseOcclusionCulling;
            m_DepthTextureMode = other.m_DepthTextureMode;
            m_RenderingPath = other.m_RenderingPath;
            m_HasAspect = other.m_HasAspect;
            m_Aspect = other.m_Aspect;
            m_HasProjection = other.m_HasProjection;
            m_Projection = other.m_Projection;
            m_HasWorldToCamera = other.m_HasWorldToCamera;
            m_WorldToCamera = other.m_WorldToCamera;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
            gameObject.layer = other.gameObject.layer;
            enabled = other.enabled;
        }

        // ---- Which cameras exist ----

        // The camera rendering right now (inside Render), else null.
        public static Camera current { get; private set; }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in SceneObjects.All)
                {
                    if (go == null || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras => EnabledCameras().ToArray();

        // Enabled cameras on active objects, in depth order (scene order among equals).
        private static List<Camera> EnabledCameras()
        {
            var cameras = new List<Camera>();
            foreach (GameObject go in SceneObjects.All)
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Camera c in go.GetComponents<Camera>())
                    if (c.enabled) cameras.Add(c);
            }
            return cameras.OrderBy(c => c.m_Depth).ToList();
        }

        // ---- Rendering ----

        // Called by the player once a frame after LateUpdate.
        internal static void RenderAll()
        {
            foreach (Camera c in EnabledCameras())
            {
                // A camera disabled or destroyed by an earlier camera's messages is skipped.
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) c.Render();
            }
        }

        // OnPreRender, clear the target (no geometry), OnRenderObject scene-wide, OnPostRender, then any
        // OnRenderImage of the camera's object, chained from a temporary holding the image into the target.
        public void Render()
        {
            if (rendering) return;
            rendering = true;
            Camera previousCamera = current;
            RenderTexture previousActive = RenderTexture.active;
            current = this;
            try
            {
                MessageDispatch.Send(gameObject, "OnPreRender");

                List<(MonoBehaviour behaviour, MethodInfo method)> effects = ImageEffects();
                RenderTexture source = null;
                if (effects.Count > 0)
                {
                    Rect r = pixelRect;
                    source = RenderTexture.GetTemporary(Math.Max(1, (int)Math.Round(r.width)),
                        Math.Max(1, (int)Math.Round(r.height)), 24, RenderTextureFormat.Default);
                    PixelBuffer pixels = source.Pixels;
                    Clear(pixels, 0, 0, pixels.Width, pixels.Height);
                    RenderTexture.active = source;
                }
                else
                {
                    PixelBuffer pixels = m_TargetTexture != null ? m_TargetTexture.Pixels : Screen.Buffer;
                    Rect r = pixelRect;
                    int x0 = (int)Math.Round(r.xMin), y0 = (int)Math.Round(r.yMin);
                    Clear(pixels, x0, y0, (int)Math.Round(r.xMax) - x0, (int)Math.Round(r.yMax) - y0);
                    RenderTexture.active = m_TargetTexture;
                }

                foreach (GameObject go in SceneObjects.All.ToList())
                    if (go != null && go.activeInHierarchy) MessageDispatch.Send(go, "OnRenderObject");

                MessageDispatch.Send(gameObject, "OnPostRender");

                if (source != null) RunImageEffects(effects, source);
            }
            finally
            {
                current = previousCamera;
                RenderTexture.active = previousActive;
                rendering = false;
            }
        }

        private void Clear(PixelBuffer pixels, int x, int y, int w, int h)
        {
            // Skybox fills with the background colour here, where the engine draws the skybox
            // material when there is one; Depth and Nothing leave the colour as it was, as in the
            // engine.
            if (m_ClearFlags == CameraClearFlags.SolidColor || m_ClearFlags == CameraClearFlags.Skybox)
                pixels.FillRect(m_BackgroundColor, x, y, w, h);
        }

        private void RunImageEffects(List<(MonoBehaviour behaviour, MethodInfo method)> effects, RenderTexture source)
        {
            var temporaries = new List<RenderTexture> { source };
            RenderTexture src = source;
            for (int i = 0; i < effects.Count; i++)
            {
                RenderTexture dst;
                if (i == effects.Count - 1)
                    dst = m_TargetTexture; // null: the screen
                else
                {
                    dst = RenderTexture.GetTemporary(src.descriptor);
                    temporaries.Add(dst);
                }
                RenderTexture.active = dst;
                try
                {
                    effects[i].method.Invoke(effects[i].behaviour, new object[] { src, dst });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                src = dst;
            }
            foreach (RenderTexture t in temporaries) RenderTexture.ReleaseTemporary(t);
        }

        private static readonly Dictionary<Type, MethodInfo> renderImageMethods = new Dictionary<Type, MethodInfo>();

        // Enabled behaviours of this object that declare OnRenderImage(RenderTexture, RenderTexture), in component order.
        private List<(MonoBehaviour, MethodInfo)> ImageEffects()
        {
            var effects = new List<(MonoBehaviour, MethodInfo)>();
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
            {
                if (b == null || !b.enabled) continue;
                MethodInfo m = RenderImageMethod(b.GetType());
                if (m != null) effects.Add((b, m));
            }
            return effects;
        }

        private static MethodInfo RenderImageMethod(Type type)
        {
            if (renderImageMethods.TryGetValue(type, out MethodInfo method)) return method;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethod("OnRenderImage", flags, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            renderImageMethods[type] = method;
            return method;
        }
    }
}
