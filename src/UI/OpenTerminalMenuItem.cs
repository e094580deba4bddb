/*
 * Open forwards a menu action to ApplicationManager's singleton OpenTerminal call.
 */
using UnityEngine;
using EyeSim.Utils;


namespace EyeSim.UI
{
    public class OpenTerminalMenuItem : MonoBehaviour
    {
        public void Open()
        {
            Singleton<ApplicationManager>.Instance.OpenTerminal();
        }
    }
}
