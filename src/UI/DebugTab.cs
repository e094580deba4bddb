using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>
    /// Empty placeholder component for the debug tab.
    /// </summary>
    public class DebugTab : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
        
        }
    }
}
