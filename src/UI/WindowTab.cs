using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// A tab button of a TabbableWindow; it shows its content panel when clicked.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class WindowTab : MonoBehaviour
    {
        public GameObject content;

        private TabbableWindow window;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Open);
        }

        /// <summary>
        /// The window closes the tab that was open; this tab then shows its own content.
        /// </summary>
        public void Open()
        {
            if (window == null) window = GetComponentInParent<TabbableWindow>(true);
            window.OpenTab(this);
            content.SetActive(true);
        }

        public void Close()
        {
            content.SetActive(false);
        }
    }
}
