/*
 * Draws a coloured outline around up to two robots. RobotOutline keeps two static slots, current
 * and secondary, and each show or hide call updates IsShown and then turns RobotOutlineRenderer on
 * only while a slot is filled. The renderer attaches itself on first use to the scene camera. Each
 * frame, OnPreRender captures the outlines in both slots and draws each one's meshes with shader
 * pass 0 into a per-slot mask through a hidden copy of the camera. OnRenderImage then runs the
 * image through pass 1 once for each ready mask, so it needs the masks from that same frame's
 * OnPreRender.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Highlight outline for one robot: its own meshes, rendered in a flat _OutlineColor, overlaid on top of
    /// the rendered image. Built once and kept as a component on the robot; the mesh list is rebuilt while
    /// it is empty, so meshes that arrive late are picked up.
    /// </summary>
    [DisallowMultipleComponent]
    public class RobotOutline : MonoBehaviour
    {
        /// <summary>
        /// Shared by every robot's outline: ShowOnly fills current and ShowSecondary fills
        /// secondary. One outline can hold both slots at once.
        /// </summary>
        private static RobotOutline current;
        private static RobotOutline secondary;

        public Color OutlineColor { get; private set; } = Color.white;

        public static RobotOutline Current => current;
        /// <summary>
        /// A second outline slot, drawn alongside the current one.
        /// </summary>
        public static RobotOutline Secondary => secondary;

        /// <summary>
        /// Decides whether the renderer stays enabled after any change to the slots.
        /// </summary>
        private static bool AnyShown => current != null || secondary != null;

        /// <summary>
        /// Even an outline that holds a slot is skipped by RenderMask while this is false.
        /// </summary>
        public bool IsShown { get; private set; }

        private readonly List<MeshFilter> parts = new();
        private bool built;

        /// <summary>
        /// Mesh filters drawn into the outline mask, cached between frames.
        /// </summary>
        public List<MeshFilter> Parts
        {
            get
            {
                // The list is rebuilt while it is empty, so meshes that appear after the first
                // read are picked up. Once the list has entries, it is reused unchanged.
                if (!built || parts.Count == 0)
                    Build();
                return parts;
            }
        }

        /// <summary>
        /// Shows this outline as the current one; a different previous holder stays shown only
        /// where it holds the secondary slot.
        /// </summary>
        public static void ShowOnly(RobotOutline outline, Color color)
        {
            // A previous holder that also holds secondary stays shown. For example, if A is
            // current and secondary, ShowOnly(B) leaves A shown, and if A is only current it gets
            // hidden.
            if (current != null && current != outline)
                current.IsShown = current == secondary;
            current = outline;
            if (outline != null)
            {
                outline.OutlineColor = color;
                outline.IsShown = true;
            }
            // Passing false is what turns the renderer off once both slots are empty.
            RobotOutlineRenderer.SetEnabled(AnyShown);
        }

        /// <summary>
        /// Hide the current outline — no robot identified.
        /// </summary>
        public static void ClearAll() => ShowOnly(null, Color.white);

        /// <summary>
        /// Shows this outline in the secondary slot. Only one robot may claim it at a time: showing one
        /// takes it from a different previous holder, which stays shown only where it is current.
        /// </summary>
        public static void ShowSecondary(RobotOutline outline, Color color)
        {
            // Works the same as ShowOnly but for the other slot: a displaced holder stays shown
            // only if it is still current.
            if (secondary != null && secondary != outline)
                secondary.IsShown = secondary == current;
            secondary = outline;
            if (outline != null)
            {
                outline.OutlineColor = color;
                outline.IsShown = true;
            }
            RobotOutlineRenderer.SetEnabled(AnyShown);
        }

        public void Hide()
        {
            // Clears every slot this outline holds, not just one.
            IsShown = false;
            if (current == this)
                current = null;
            if (secondary == this)
                secondary = null;
            RobotOutlineRenderer.SetEnabled(AnyShown);
        }

        private void Build()
        {
            // Set before scanning, so an empty result still counts as built, and the Parts getter
            // retries only because the list is empty.
            built = true;
            parts.Clear();
            // include inactive descendants
            foreach (var filter in GetComponentsInChildren<MeshFilter>(true))
            {
                // Filters with no mesh would draw nothing in the mask.
                if (filter.sharedMesh != null)
                    parts.Add(filter);
            }
        }

        /// <summary>
        /// Disabling the robot, for example by deactivating its object, removes its outline from
        /// both slots.
        /// </summary>
        private void OnDisable() => Hide();
    }

    /// <summary>
    /// Renders a mask of each shown outline's meshes with a hidden copy of the scene camera, then
    /// composites the outlines over the camera's image, one layer per slot.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class RobotOutlineRenderer : MonoBehaviour
    {
        /// <summary>
        /// Looked up by name at runtime, so the shader has to be included in the build.
        /// </summary>
        private const string ShaderName = "EyeSim/RobotOutline";

        /// <summary>
        /// Sent to the shader as _OutlineWidth on every layer that is composited.
        /// </summary>
        private const float OutlineWidthPixels = 2.5f;

        private static Material sharedMaterial;
        private static RobotOutlineRenderer instance;
        private static bool shaderMissingLogged;
        private static bool cameraMissingLogged;

        private Camera cam;
        private Camera maskCam;
        private UnityEngine.Rendering.CommandBuffer maskCommands;
        /// <summary>
        /// Index 0 follows RobotOutline.Current and index 1 follows Secondary in all three arrays
        /// below.
        /// </summary>
        private const int Slots = 2; // Current | Secondary

        private readonly RenderTexture[] maskRTs = new RenderTexture[Slots];
        private readonly RobotOutline[] maskTargets = new RobotOutline[Slots];
        /// <summary>
        /// Set in OnPreRender and read in OnRenderImage during the same frame.
        /// </summary>
        private readonly bool[] maskReady = new bool[Slots];

        private void Awake() => cam = GetComponent<Camera>();

        /// <summary>
        /// Called by RobotOutline whenever the shown set changes. The renderer is attached lazily to the
        /// scene camera.
        /// </summary>
        public static void SetEnabled(bool on)
        {
            if (instance == null)
            {
                // A request to disable with no renderer yet needs nothing done, and no camera is
                // searched for.
                if (!on)
                    return;
                Camera host = FindSceneCamera();
                if (host == null)
                {
                    if (!cameraMissingLogged)
                    {
                        cameraMissingLogged = true;
                        Debug.LogWarning("[RobotOutline] No screen camera found — selection outline disabled.");
                    }
                    return;
                }
                instance = host.GetComponent<RobotOutlineRenderer>();
                if (instance == null)
                    instance = host.gameObject.AddComponent<RobotOutlineRenderer>();
            }
            instance.enabled = on;
        }

        private static Camera FindSceneCamera()
        {
            // When there is no main camera, it falls back to the deepest camera that draws to the
            // screen, meaning its targetTexture is null.
            if (Camera.main != null)
                return Camera.main;
            Camera best = null;
            foreach (Camera candidate in Camera.allCameras)
            {
                if (candidate == null || candidate.targetTexture != null)
                    continue;
                if (best == null || candidate.depth > best.depth)
                    best = candidate;
            }
            return best;
        }

        private static Material OutlineMaterial()
        {
            // The material is cached. When the shader is missing, the warning is logged once and
            // null is returned on every call, so no outline is drawn.
            if (sharedMaterial != null)
                return sharedMaterial;
            Shader shader = Shader.Find(ShaderName);
            if (shader == null)
            {
                if (!shaderMissingLogged)
                {
                    shaderMissingLogged = true;
                    Debug.LogWarning("[RobotOutline] Shader 'EyeSim/RobotOutline' not found — add it to Project Settings > Graphics > Always Included Shaders.");
                }
                return null;
            }
            sharedMaterial = new Material(shader) { name = "RobotOutline (shared)" };
            return sharedMaterial;
        }

        private void OnPreRender()
        {
            // Saves the slot contents so the composite step uses the same outlines its masks were
            // made for.
            maskTargets[0] = RobotOutline.Current;
            maskTargets[1] = RobotOutline.Secondary;
            for (int slot = 0; slot < Slots; slot++)
                maskReady[slot] = RenderMask(slot, maskTargets[slot]);
        }

        private bool RenderMask(int slot, RobotOutline target)
        {
            Material mat = OutlineMaterial();
            // A false result leaves this slot out of the composite for the frame.
            if (target == null || !target.IsShown || mat == null || cam == null)
                return false;
            var parts = target.Parts;
            if (parts.Count == 0)
                return false;

            // Clamped to 1 so the render texture never gets a zero size.
            int w = Mathf.Max(1, cam.pixelWidth), h = Mathf.Max(1, cam.pixelHeight);

            RenderTexture mask = maskRTs[slot];
            // The mask is recreated whenever the camera's pixel size changes, so it always lines
            // up with the image pixel for pixel.
            if (mask == null || mask.width != w || mask.height != h)
            {
                ReleaseMask(slot);
                mask = new RenderTexture(w, h, 16, RenderTextureFormat.ARGB32)
                {
                    name = "RobotOutlineMask" + slot,
                    filterMode = FilterMode.Bilinear,
                    wrapMode = TextureWrapMode.Clamp,
                };
                maskRTs[slot] = mask;
            }

            if (maskCam == null)
            {
                // Kept disabled, so it draws only when Render is called below.
                var maskCamGo = new GameObject("RobotOutlineMaskCamera") { hideFlags = HideFlags.HideInHierarchy };
                maskCam = maskCamGo.AddComponent<Camera>();
                maskCam.enabled = false;
            }
            if (maskCommands == null)
                maskCommands = new UnityEngine.Rendering.CommandBuffer { name = "RobotOutlineMask" };

            maskCam.CopyFrom(cam);
            maskCam.enabled = false;
            // With a culling mask of 0 no scene objects are drawn, and only the meshes in the
            // command buffer reach the mask.
            maskCam.cullingMask = 0;
            maskCam.clearFlags = CameraClearFlags.SolidColor; // background 0 where nothing is drawn
            maskCam.backgroundColor = Color.clear;
            maskCam.allowHDR = false;
            maskCam.allowMSAA = false;
            maskCam.depthTextureMode = DepthTextureMode.None;
            maskCam.renderingPath = RenderingPath.Forward;
            maskCam.useOcclusionCulling = false;
            // Full frame, so pixel i of the mask means the same point as pixel i of the image.
            maskCam.rect = new Rect(0f, 0f, 1f, 1f);
            maskCam.targetTexture = mask;
            // Match the camera's view exactly.
            maskCam.transform.SetPositionAndRotation(cam.transform.position, cam.transform.rotation);
            // Copies the matrices directly so that a custom view or projection on the scene camera
            // is matched as well.
            maskCam.worldToCameraMatrix = cam.worldToCameraMatrix;
            maskCam.projectionMatrix = cam.projectionMatrix;

            maskCommands.Clear();
            foreach (MeshFilter filter in parts)
            {
                if (filter == null || !filter.gameObject.activeInHierarchy)
                    continue;
                Mesh mesh = filter.sharedMesh;
                if (mesh == null)
                    continue;
                Matrix4x4 matrix = filter.transform.localToWorldMatrix;
                // Every submesh is drawn, so multi-material meshes are filled in completely.
                for (int m = 0; m < mesh.subMeshCount; m++)
                    maskCommands.DrawMesh(mesh, matrix, mat, m, 0); // pass 0 = mask
            }
            maskCam.RemoveAllCommandBuffers();
            // The hook point fits the forward path that was forced above.
            maskCam.AddCommandBuffer(UnityEngine.Rendering.CameraEvent.AfterForwardOpaque, maskCommands);

            maskCam.Render();
            maskCam.targetTexture = null;
            return true;
        }

        private void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            Material mat = OutlineMaterial();
            // The number of ready layers determines which pass writes straight into dst.
            int activeLayers = 0;
            for (int slot = 0; slot < Slots; slot++)
            {
                if (maskReady[slot] && maskRTs[slot] != null && maskTargets[slot] != null)
                    activeLayers++;
            }
            if (mat == null || activeLayers == 0)
            {
                Graphics.Blit(src, dst);
                return;
            }
            RenderTexture cur = src;
            RenderTexture temp = null;
            int done = 0;
            for (int slot = 0; slot < Slots; slot++)
            {
                if (!maskReady[slot] || maskRTs[slot] == null || maskTargets[slot] == null)
                    continue;
                done++;
                RenderTexture output;
                // With both slots ready, slot 0 renders src into a temporary texture and slot 1
                // renders that texture into dst. With only one slot ready, it renders src straight
                // into dst.
                if (done != activeLayers)
                {
                    output = RenderTexture.GetTemporary(src.descriptor);
                    temp = output;
                }
                else
                    output = dst; // last layer writes directly into the target
                mat.SetTexture("_MaskTex", maskRTs[slot]);
                mat.SetColor("_OutlineColor", maskTargets[slot].OutlineColor);
                mat.SetFloat("_OutlineWidth", OutlineWidthPixels);
                // Pass 1 draws this mask's outline in its colour over the current image.
                Graphics.Blit(cur, output, mat, 1);
                cur = output;
            }
            // With two slots there is at most one temporary texture to release.
            if (temp != null)
                RenderTexture.ReleaseTemporary(temp);
        }

        private void ReleaseMask(int slot)
        {
            // Detached from the mask camera before the texture is released.
            if (maskCam != null && maskCam.targetTexture == maskRTs[slot])
                maskCam.targetTexture = null;
            if (maskRTs[slot] == null)
                return;
            maskRTs[slot].Release();
            Destroy(maskRTs[slot]);
            maskRTs[slot] = null;
        }

        private void ReleaseMasks()
        {
            for (int slot = 0; slot < Slots; slot++)
                ReleaseMask(slot);
        }

        private void OnDisable()
        {
            // Without this reset, masks from before the disable could be composited after the
            // renderer is enabled again.
            for (int slot = 0; slot < Slots; slot++)
                maskReady[slot] = false;
            ReleaseMasks();
        }

        private void OnDestroy()
        {
            ReleaseMasks();
            if (maskCommands != null)
            {
                maskCommands.Release();
                maskCommands = null;
            }
            if (maskCam != null)
            {
                Destroy(maskCam.gameObject);
                maskCam = null;
            }
            // Clearing the instance lets the next SetEnabled(true) attach a new renderer.
            if (instance == this)
                instance = null;
        }
    }
}
