/*
 * Exposes public menu colour fields on a Singleton-derived component; Start disables the
 * component, and nothing here enables it again.
 */
using UnityEngine;

using EyeSim.Interactions;
using EyeSim.Logging;
using EyeSim.World;
using EyeSim.Utils;
using EyeSim.Import;

using SFB;

namespace EyeSim.UI
{
    public class MenuBarManager : Singleton<MenuBarManager>
    {
        // All of the main menu colours.
        public Color menuBarColor;
        public Color menuItemColor;
        public Color hoverColor;
        public Color selectedColor;

        void Start()
        {
            this.enabled = false;
        }
    }
}
