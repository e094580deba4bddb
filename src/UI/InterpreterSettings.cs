/*
 * Keeps the terminal path, Python path and terminal type in the settings in step with this panel's
 * input fields. A typed path and a path chosen in the file browser both go through the same check:
 * only a file that exists is stored, and otherwise the field shows the saved value again. The
 * terminal-type row is shown only when running on Windows.
 */
using System.IO;
using EyeSim.Utils;
using TMPro;
using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>Settings ▸ Interpreter panel wiring: the terminal type, the
    /// terminal path and the python interpreter path.</summary>
    public class InterpreterSettings : MonoBehaviour
    {
        [SerializeField] private TMP_InputField terminaPathInputField;
        [SerializeField] private TMP_InputField pythonPathInputField;
        [SerializeField] private GameObject windowsTerminalRow;

        private void Start()
        {
            // The row is optional; when it is assigned, it is shown only in the Windows player or
            // editor.
            if (windowsTerminalRow != null)
                windowsTerminalRow.SetActive(
                    Application.platform == RuntimePlatform.WindowsPlayer ||
                    Application.platform == RuntimePlatform.WindowsEditor);
        }

        private void OnEnable()
        {
            // Fields reload each time the panel is shown, so text that was typed but not accepted
            // is dropped.
            terminaPathInputField.text = Settings.TerminalPath;
            pythonPathInputField.text = Settings.PythonPath;
        }

        /// <summary>Terminal picker hook: index from the choice dropdown.</summary>
        public void SetTerminalType(int type)
        {
            // The dropdown index starts at 0 and the stored value is one higher, so the first
            // choice stores 1.
            Settings.Terminal = type + 1;
        }

        private void SetTerminalPath(string[] path)
        {
            // An empty array, as from a cancelled browser, or a path to no existing file leaves
            // the setting unchanged and puts the saved path back in the field.
            if (path.Length > 0 && File.Exists(path[0]))
            {
                Debug.Log("Set Terminal Path");
                terminaPathInputField.text = path[0];
                Settings.TerminalPath = path[0];
            }
            else
                terminaPathInputField.text = Settings.TerminalPath;
        }

        private void SetPythonPath(string[] path)
        {
            if (path.Length > 0 && File.Exists(path[0]))
            {
                pythonPathInputField.text = path[0];
                Settings.PythonPath = path[0];
            }
            else
                pythonPathInputField.text = Settings.PythonPath;
        }

        public void OnCompleteTerminalPath(string path)
        {
            // The typed path is wrapped in a one-element array so it gets the same check as a
            // browser result.
            SetTerminalPath(new[] { path });
        }

        public void OnCompletePythonPath(string path)
        {
            SetPythonPath(new[] { path });
        }

        public void OpenTerminalBrowser()
        {
            // The browser opens asynchronously and passes its selection to SetTerminalPath when it
            // finishes.
            Singleton<UIManager>.Instance.OpenFileBrowserAsync(SetTerminalPath);
        }

        public void OpenPythonBrowser()
        {
            Singleton<UIManager>.Instance.OpenFileBrowserAsync(SetPythonPath);
        }
    }
}
