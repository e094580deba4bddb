using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>A window host with a row of tab buttons switching content
    /// panels.</summary>
    public class TabbableWindow : Window
    {
        [SerializeField] protected Transform tabBar;
        private WindowTab openTab;

        protected override void Awake()
        {
            base.Awake();
            // Child 0 is taken as the initially open tab, so tab order in tabBar matters, and
            // tabBar must have at least one child here.
            openTab = tabBar.GetChild(0).GetComponent<WindowTab>();
        }

        /// <summary>Switch the visible tab panel (WindowTab button targets
        /// call this).</summary>
        public void OpenTab(WindowTab tab)
        {
            // Clicking the tab that is already open does nothing.
            if (openTab == tab) return;

            // Only the previous tab is closed here; showing the new tab is left to the WindowTab
            // that calls this.
            openTab.Close();
            openTab = tab;
        }
    }
}
