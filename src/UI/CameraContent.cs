using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Shows the image of the robot's first camera; the section only becomes visible once it has a
    /// camera.
    /// </summary>
    public class CameraContent : MonoBehaviour
    {
        [SerializeField] private RawImage image;

        private Robots.CameraController cameraController;

        public void Initialize(Robots.CameraController camera)
        {
            cameraController = camera;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Fetched every frame, as the camera creates its texture only in its Start.
        /// </summary>
        private void LateUpdate()
        {
            if (cameraController != null) image.texture = cameraController.GetCameraImage(0);
        }
    }
}
