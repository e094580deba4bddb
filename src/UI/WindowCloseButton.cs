using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// The close button of a window prefab: it binds itself to the window it belongs to, so each copy
    /// of the prefab closes its own window.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class WindowCloseButton : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(GetComponentInParent<Window>(true).Close);
        }
    }
}
