using UnityEngine;
using UnityEngine.UI;
using EyeSim.Interactions;
using EyeSim.Utils;

namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that toggles the camera following the currently
    /// selected robot.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class FollowCameraButton : MonoBehaviour
    {
        private void Awake()
        {
            // Listener added in code, so no onClick entry is needed in the inspector.
            GetComponent<Button>().onClick.AddListener(Toggle);
        }

        private static void Toggle()
        {
            // Does nothing when no CameraController instance exists.
            if (CameraController.Instance != null)
            {
                CameraController.Instance.ToggleFollowSelectedRobot();
            }
        }
    }
}
