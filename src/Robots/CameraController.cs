using System;
using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// The robot's cameras, numbered from 0 in the order they were added. The image work is done
    /// by each CameraComponent; an unknown camera is ignored and gives no image.
    /// </summary>
    public class CameraController : MonoBehaviour, ICamera
    {
        [SerializeField] private List<CameraComponent> cameras = new List<CameraComponent>();

        public void AddCamera(CameraComponent camera)
        {
            cameras.Add(camera);
        }

        private CameraComponent GetCamera(int index)
        {
            return index >= 0 && index < cameras.Count ? cameras[index] : null;
        }

        /// <summary>
        /// The camera's last frame, or null for an unknown camera.
        /// </summary>
        public Texture2D GetCameraImage(int index)
        {
            CameraComponent camera = GetCamera(index);
            return camera != null ? camera.GetCameraImage() : null;
        }

        public byte[] GetCameraBytes(int index)
        {
            CameraComponent camera = GetCamera(index);
            return camera != null ? camera.GetCameraBytes() : Array.Empty<byte>();
        }

        public byte[] GetCameraGrayBytes(int index)
        {
            CameraComponent camera = GetCamera(index);
            return camera != null ? camera.GetCameraGrayBytes() : Array.Empty<byte>();
        }

        /// <summary>
        /// Sets the image size in pixels; a released camera starts rendering again.
        /// </summary>
        public void SetCameraResolution(int index, int width, int height)
        {
            CameraComponent camera = GetCamera(index);
            if (camera == null) return;

            camera.SetResolution(width, height);
            camera.GetComponent<Camera>().enabled = true;
        }

        /// <summary>
        /// Stops the camera rendering; its last frame stays readable.
        /// </summary>
        public void ReleaseCamera(int index)
        {
            CameraComponent camera = GetCamera(index);
            if (camera != null)
                camera.Release();
        }
    }
}
