using System.IO;
using Logger = EyeSim.Logging.Logger;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>One directory-picker row of the Settings ▸ File Browsers tab:
    /// the path field and a browse button, with an inline validation error.</summary>
    public class DirectorySetter : MonoBehaviour
    {
        /// <summary>
        /// Enum order must match directoryKinds index for index, because kind casts the enum to an
        /// array index.
        /// </summary>
        private enum DirectoryType
        {
            Home,
            World,
            Robot,
            Object,
            Simulation
        }

        private static readonly Settings.DirectoryKind[] directoryKinds = new[]
        {
            Settings.DirectoryKind.Home,
            Settings.DirectoryKind.World,
            Settings.DirectoryKind.Robot,
            Settings.DirectoryKind.Object,
            Settings.DirectoryKind.Simulation,
        };

        [SerializeField] private DirectoryType directory;
        [SerializeField] private TMP_InputField directoryInput;
        [SerializeField] private Image inputBorder;
        [SerializeField] private GameObject errorMessage;

        private bool error;

        private Settings.DirectoryKind kind => directoryKinds[(int)directory];

        private void OnEnable()
        {
            Refresh();
        }

        /// <summary>Reload this row from the saved setting.</summary>
        public void Refresh()
        {
            StabiliseLayout();
            directoryInput.text = Settings.GetDirectory(kind);
            // The caret is moved to the start so a long path shows its beginning and does not
            // scroll to the end.
            directoryInput.caretPosition = 0;
            directoryInput.stringPosition = 0;
        }

        /// <summary>Long paths used to stretch the row via the input's
        /// preferred width; pin the field flexible and ellipsise the text.</summary>
        private void StabiliseLayout()
        {
            if (directoryInput == null) return;
            var le = directoryInput.GetComponent<LayoutElement>();
            if (le == null)
                le = directoryInput.gameObject.AddComponent<LayoutElement>();
            // preferredWidth 0 with flexibleWidth 1 sizes the field by the space left, not by the
            // text length.
            le.preferredWidth = 0f;
            le.flexibleWidth = 1f;
            if (directoryInput.textComponent != null)
            {
                directoryInput.textComponent.enableAutoSizing = false;
                directoryInput.textComponent.overflowMode = TextOverflowModes.Ellipsis;
            }
        }

        /// <summary>Opens the standalone folder browser for this row.</summary>
        public void OpenFileBrowser()
        {
            string cwd = Settings.StartDirectoryFor(kind);
            var paths = StandaloneFileBrowser.OpenFolderPanel("Select a folder", cwd, false);
            // A cancelled dialog returns no path, or an empty one, and leaves the setting as it is.
            if (paths.Length > 0 && paths[0].Length > 0) OnComplete(paths[0]);
        }

        /// <summary>Set the directory. Empty clears; an existing folder
        /// applies; a bad path flags the error. Home auto-fills the other
        /// folders (Settings.PopulateFromHome).</summary>
        public void OnComplete(string value)
        {
            // Blank or whitespace-only input clears the directory and is not treated as an error.
            if (string.IsNullOrWhiteSpace(value))
            {
                Settings.SetDirectory(kind, "");
                directoryInput.text = "";
                SetError(false);
                return;
            }

            if (Directory.Exists(value))
            {
                Settings.SetDirectory(kind, value);
                directoryInput.text = value;
                SetError(false);

                if (kind == Settings.DirectoryKind.Home)
                {
                    // RefreshSiblings runs after PopulateFromHome so the other rows show the
                    // folders it filled in.
                    int found = Settings.PopulateFromHome(value);
                    RefreshSiblings();
                    Logger.Info($"Home directory set — auto-filled {found} sub-folder(s).");
                }
            }
            else
            {
                // An invalid path is not saved. The field reverts to the stored value and the
                // error stays until the next edit.
                directoryInput.text = Settings.GetDirectory(kind);
                SetError(true);
            }
        }

        /// <summary>Input-field edit hook — clears a stale error as you type.</summary>
        public void OnEdit()
        {
            SetError(false);
        }

        private void RefreshSiblings()
        {
            // The search starts from the scene root, so setters on inactive tabs are found and
            // refreshed too.
            var root = transform;
            while (root.parent != null) root = root.parent;
            foreach (var setter in root.GetComponentsInChildren<DirectorySetter>(true))
                if (setter != this) setter.Refresh();
        }

        private void SetError(bool value)
        {
            error = value;
            errorMessage.SetActive(value);
            inputBorder.color = value ? Color.red : Color.black;
        }
    }
}
