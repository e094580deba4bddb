using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Toolbar button that opens and closes the console window.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ShowConsoleButton : MonoBehaviour
    {
        // Toggled window; resolved from the scene when left empty.
        [UnityEngine.Tooltip("Console window to toggle. Left empty, the window named \"ConsoleWindow\" is found automatically.")]
        [SerializeField] private ConsoleWindow consoleWindow;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Toggle);
        }

        private void Toggle()
        {
            // Lazy and cached: the scene search runs only on a click while the field is still
            // empty.
            if (consoleWindow == null)
            {
                consoleWindow = FindConsoleWindow();
            }
            if (consoleWindow == null)
            {
                Debug.LogWarning("[ShowConsoleButton] No ConsoleWindow found in the scene.");
                return;
            }

            // activeSelf is the window's own flag, so the window counts as open even when a parent
            // is inactive.
            if (consoleWindow.gameObject.activeSelf)
            {
                consoleWindow.Close();
            }
            else
            {
                consoleWindow.Open();
            }
        }

        private static ConsoleWindow FindConsoleWindow()
        {
            // FindObjectsOfTypeAll also returns inactive instances, which is the
            // whole point: the window deactivates when closed, and FindObjectOfType
            // skips inactive objects. Prefab assets have no valid scene, so they
            // are skipped.
            foreach (ConsoleWindow window in Resources.FindObjectsOfTypeAll<ConsoleWindow>())
            {
                // Both the scene and the exact name must match. A ConsoleWindow with any other
                // name is ignored.
                if (window.gameObject.scene.IsValid() && window.name == "ConsoleWindow")
                {
                    return window;
                }
            }
            return null;
        }
    }
}
