using UnityEngine;
using UnityEngine.UI;
using EyeSim.Interactions;
using EyeSim.Utils;

namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that restores the camera to its initial pose.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ResetCameraButton : MonoBehaviour
    {
        private void Awake()
        {
            // Listener added in code, so no onClick entry is needed in the inspector.
            GetComponent<Button>().onClick.AddListener(ResetCamera);
        }

        private static void ResetCamera()
        {
            // Does nothing when no CameraController instance exists.
            if (CameraController.Instance != null)
            {
                CameraController.Instance.ResetCamera();
            }
        }
    }
}
