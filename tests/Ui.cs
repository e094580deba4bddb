using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    // The scene's UI as a user reaches it: buttons by their path under the canvas, hidden ones too.
    static class Ui
    {
        internal static Transform Find(string path)
        {
            foreach (Canvas canvas in Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None))
            {
                Transform found = canvas.transform.root.Find(path);
                if (found != null) return found;
            }
            throw new System.ArgumentException("Nothing at " + path);
        }

        // A click on the button, as the event system delivers it.
        internal static void Click(string path) => Find(path).GetComponent<Button>().onClick.Invoke();
    }
}
