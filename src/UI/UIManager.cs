using System;
using EyeSim.Utils;
using SFB;
using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>
    /// Scene-wide UI services: the shared windows and icons, the tooltip, the file dialogs and the
    /// mouse cursor.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        public enum Cursors
        {
            Default,
            ResizeDiagonal
        }

        [Header("Windows")]
        public ErrorWindow errorWindow;
        public RobotInspectorWindow robotInspectorWindowPrefab;
        public Transform windowContainer;
        [SerializeField] private TooltipWindow tooltipWindow;

        [Header("Icons")]
        public Sprite successIcon;
        public Sprite warningIcon;

        [Header("Cursors")]
        [SerializeField] private Texture2D resizeDiagonalCursor;
        [SerializeField] private Vector2 resizeDiagonalHotspot;

        /// <summary>
        /// The tooltip window is activated first: it finds its text among its active children.
        /// </summary>
        public void SetTooltip(Tooltip tooltip)
        {
            tooltipWindow.gameObject.SetActive(true);
            tooltipWindow.SetActiveTooltip(tooltip);
        }

        /// <summary>
        /// The callback receives the chosen file, or an empty array when the dialog is cancelled.
        /// </summary>
        public void OpenFileBrowserAsync(Action<string[]> onSelected)
        {
            StandaloneFileBrowser.OpenFilePanelAsync("Select File", "", "", false, onSelected);
        }

        public void OpenFolderBrowserAsync(Action<string[]> onSelected)
        {
            StandaloneFileBrowser.OpenFolderPanelAsync("Select Folder", "", false, onSelected);
        }

        /// <summary>
        /// A null texture restores the system cursor.
        /// </summary>
        public static void SetCursor(Cursors cursor)
        {
            UIManager manager = Instance;
            if (cursor == Cursors.ResizeDiagonal && manager != null)
                Cursor.SetCursor(manager.resizeDiagonalCursor, manager.resizeDiagonalHotspot, CursorMode.Auto);
            else
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
}
