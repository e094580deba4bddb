/*
 * Renders the attached Unity camera into an owned RenderTexture, copies each finished frame into a
 * CPU-readable RGB24 Texture2D in OnPostRender, and hands that frame out as a texture, as top-down
 * RGB bytes or as gray bytes. Awake must create the RenderTexture before Start sizes the texture
 * and read rectangle from it. SetResolution and the FOV setters use the camera and texture that
 * Start assigns. FOV angles arrive in degrees and are kept in radians.
 */
using System;
using UnityEngine;

namespace EyeSim.Robots
{
    [AddComponentMenu("EyeSim/Components/Camera")]
    [RequireComponent(typeof(Camera))]
    public class CameraComponent : RobotComponent
    {
        // Resolution
        public int resWidth { get; private set; } = 160;
        public int resHeight { get; private set; } = 120;

        public event Action<Texture2D> onNewImage;
        public event Action<int, int> onResolutionChanged;
        public event Action<float, float> onFOVChanged;

        private Camera camera;
        private RenderTexture renderTexture;
        [SerializeField] private Texture2D texture;
        private Rect rect;

        // Pending FOV, applied in Start() after GetComponent<Camera>() is valid
        private bool hasPendingFOV;
        private float pendingHFov, pendingVFov;

        // Frame
        public RenderTexture RenderTexture => renderTexture;

        // Camera Field of View (rad)
        public float vFOV { get; private set; }
        public float hFOV { get; private set; }

        private void Awake()
        {
            renderTexture = new RenderTexture(resWidth, resHeight, 16);
        }

        private void Start()
        {
            texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
            rect = new Rect(0, 0, renderTexture.width, renderTexture.height);

            camera = GetComponent<Camera>();
            camera.targetTexture = renderTexture;
            camera.allowHDR = false;
            camera.allowMSAA = false;
            camera.nearClipPlane = 0.01f;
            camera.farClipPlane = 1000f;
            camera.cullingMask = VisualiseLayer.RobotCameraMask;
            ApplyBackgroundColor();
            // Camera.fieldOfView is the vertical angle in degrees; caching it here lets
            // SetHorizontalFOV compute an aspect even if no vertical FOV was requested.
            vFOV = camera.fieldOfView * Mathf.Deg2Rad;

            // Apply any FOV requested before Start() was called
            if (hasPendingFOV) SetFOV(pendingHFov, pendingVFov);
        }

        // May be called before the component is fully initialised
        public void SetPendingFOV(float h, float v)
        {
            pendingHFov = h;
            pendingVFov = v;
            hasPendingFOV = true;
        }

        private void OnPostRender()
        {
            // ReadPixels copies from whichever target is active, so the camera's texture is made
            // active only for the read; Apply then uploads the copied pixels.
            RenderTexture.active = renderTexture;
            texture.ReadPixels(rect, 0, 0, false);
            texture.Apply();
            RenderTexture.active = null;
        }

        public void ApplyBackgroundColor()
        {
            // Before Start the camera is still null and this does nothing; Start calls it again.
            // Alpha is forced to 1 so the background is opaque.
            if (camera == null) return;
            Color c = Settings.CameraBackgroundColor; c.a = 1f;
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = c;
        }

        public void SetResolution(int width, int height)
        {
            resWidth = width;
            resHeight = height;

            // Requires Start to have run, as texture and camera are used. The old texture is
            // unbound from RenderTexture.active before release so later reads never target a
            // destroyed one.
            RenderTexture oldRenderTexture = renderTexture;

            renderTexture = new RenderTexture(width, height, 16);
            texture.Reinitialize(width, height, TextureFormat.RGB24, false);
            rect.Set(0, 0, width, height);
            camera.targetTexture = renderTexture;

            if (oldRenderTexture != null)
            {
                if (RenderTexture.active == oldRenderTexture)
                    RenderTexture.active = null;

                oldRenderTexture.Release();
                Destroy(oldRenderTexture);
            }
            

            onResolutionChanged?.Invoke(resWidth, resHeight);
        }

        // Set the FOV in degrees; stored in rad
        public void SetVerticalFOV(float angle)
        {
            vFOV = angle * Mathf.Deg2Rad;
            camera.fieldOfView = angle;
            onFOVChanged?.Invoke(hFOV, vFOV);
        }

        public void SetHorizontalFOV(float angle)
        {
            hFOV = angle * Mathf.Deg2Rad;
            // Aspect is width over height, so the ratio of half-angle tangents yields the
            // requested horizontal angle for the current vFOV; h = 120° and v = 90° give tan 60° /
            // tan 45° ≈ 1.732.
            camera.aspect = Mathf.Tan(hFOV / 2) / Mathf.Tan(vFOV / 2);
            onFOVChanged?.Invoke(hFOV, vFOV);
        }

        public void SetFOV(float h, float v)
        {
            // Vertical first, because the horizontal aspect is derived from vFOV.
            SetVerticalFOV(v);
            SetHorizontalFOV(h);
            onFOVChanged?.Invoke(hFOV, vFOV);
        }

        // Get camera frame
        public Texture2D GetCameraImage()
        {
            return texture;
        }

        public byte[] GetCameraBytes()
        {
            // Texture rows are stored bottom row first at three bytes per pixel; copying from the
            // end reverses row order. At 160x120, rowSize is 480 and y = 1 copies bytes
            // 57120–57599 to offset 0.
            byte[] rawData = texture.GetRawTextureData();

            byte[] flipped = new byte[rawData.Length];
            int rowSize = renderTexture.width * 3;

            for (int y = 1; y <= renderTexture.height; y++)
            {
                Array.Copy(rawData,
                    rawData.Length - y * rowSize, flipped,
                    (y - 1) * rowSize, rowSize);
            }

            return flipped;
        }

        public byte[] GetCameraGrayBytes()
        {
            byte[] rawData = texture.GetRawTextureData();
            int width = renderTexture.width;
            int height = renderTexture.height;

            int rowSize = width * 3;

            byte[] gray = new byte[width * height];

            for (int y = 0; y < height; y++)
            {
                int srcRow = (height - 1 - y) * rowSize;
                int dstRow = y * width;
                for (int x = 0; x < width; x++)
                {
                    int i = srcRow + x * 3;
                    byte r = rawData[i];
                    byte g = rawData[i + 1];
                    byte b = rawData[i + 2];
                    // Luma weights, truncated: a pure red pixel (255, 0, 0) gives 76. Rows are
                    // flipped as in GetCameraBytes.
                    gray[dstRow + x] = (byte)(0.299f * r + 0.587f * g + 0.114f * b);
                }
            }

            return gray;
        }

        public void Release()
        {
            if (camera != null)
            {
                camera.enabled = false;
            }
        }

        /// <summary>
        /// A released camera keeps its frame readable, so the textures are freed only with the
        /// camera itself.
        /// </summary>
        private void OnDestroy()
        {
            if (renderTexture != null)
            {
                renderTexture.Release();
                Destroy(renderTexture);
            }
            if (texture != null) Destroy(texture);
        }
    }
}
