using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>The EyeSim settings window with its tabs.
    ///
    /// Design: the General tab remains in the prefab but is hidden at
    /// runtime. Other tabs are preserved. On window open Controls is
    /// selected.
    /// </summary>
    public class SettingsWindow : TabbableWindow
    {
        [SerializeField] private Button saveButton;
        [SerializeField] private Button applyButton;
        [SerializeField] private Button cancelButton;

        /// Tab GameObject named "General" (in the prefab) stays hidden.
        private const string HiddenTabName = "General";

        /// Controls is the first tab and opened on window open.
        private const string DefaultTabName = "Controls";

        private bool tabsPrepared;

        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Tabs are prepared before base.Awake, because TabbableWindow takes child 0 as the open
        /// tab, and Controls must already be moved there.
        /// </summary>
        protected override void Awake()
        {
            PrepareTabs();
            base.Awake();
        }

        /// <summary>Hide General at runtime and move Controls to the first
        /// slot.</summary>
        private void PrepareTabs()
        {
            if (tabBar == null) return;

            foreach (var tab in tabBar.GetComponentsInChildren<WindowTab>(true))
            {
                // Names are compared ignoring case, so "general" is hidden as well.
                if (string.Equals(tab.name, HiddenTabName,
                        System.StringComparison.OrdinalIgnoreCase))
                {
                    if (tab.content != null) tab.content.SetActive(false);
                    tab.gameObject.SetActive(false);
                }
                else if (string.Equals(tab.name, DefaultTabName,
                             System.StringComparison.OrdinalIgnoreCase))
                {
                    tab.transform.SetAsFirstSibling();
                }
            }
        }

        /// <summary>Closes every active tab except Controls and opens
        /// Controls, once.</summary>
        private void EnsureDefaultTabOpen()
        {
            // This runs only on the first enable, so later reopenings keep the tab the user last
            // chose.
            if (tabsPrepared || tabBar == null) return;
            tabsPrepared = true;

            WindowTab defaultTab = null;
            // Only active tabs are searched, so the hidden General tab is neither closed nor
            // opened here.
            foreach (var tab in tabBar.GetComponentsInChildren<WindowTab>(false))
            {
                if (string.Equals(tab.name, DefaultTabName,
                        System.StringComparison.OrdinalIgnoreCase))
                    defaultTab = tab;
                else
                    tab.Close();
            }

            defaultTab?.Open();
        }

        /// <summary>Enable APPLY once a setting changes; disable it when the
        /// setting cache is cleared.</summary>
        private void OnSettingModified(string setting)
        {
            applyButton.interactable = true;
        }

        private void OnSettingsCacheCleared()
        {
            applyButton.interactable = false;
        }

        public void OnEnable()
        {
            IsOpen = true;

            EnsureDefaultTabOpen();
            // Both handlers subscribe on enable and unsubscribe on disable, so the static events
            // hold no reference while the window is hidden.
            Settings.settingModified += OnSettingModified;
            Settings.settingsCacheCleared += OnSettingsCacheCleared;
        }

        public void OnDisable()
        {
            IsOpen = false;
            Settings.settingModified -= OnSettingModified;
            Settings.settingsCacheCleared -= OnSettingsCacheCleared;
        }

        public void SaveAndClose()
        {
            Settings.Save();
            Close();
        }

        public void Apply()
        {
            Settings.Save();
        }

        public void Cancel()
        {
            // Discards unsaved changes. The cache-clear event redraws the controls and disables
            // APPLY.
            Settings.ClearCached();
            Close();
        }
    }
}
