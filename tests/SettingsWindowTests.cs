/*
 * Drives the settings window through its UI as a user would and checks what each action writes to
 * the static Settings, the camera and PlayerPrefs. Both tests open the window through
 * OpenSettings, which starts the scene, clicks the Tools menu entry and steps one frame so the
 * Controls rows exist before any lookup by row name. Control changes are expected in Settings at
 * once, while the interpreter path waits for Apply or Save. Each test puts back what it touched in
 * a finally block, because Settings is static and the tests share one process.
 */
using System.IO;
using EyeSim;
using EyeSim.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsWindowTests
    {
        /// <summary>
        /// Returns the window's transform, and callers find tabs and panels under it by path, so a
        /// renamed child shows up as a null from Find at the first lookup.
        /// </summary>
        static Transform OpenSettings()
        {
            Scene.Start();
            Ui.Click("MenuBar/Tools");
            Ui.Click("MenuBar/Tools/Dropdown/Settings...");
            Player.Step(1, Scene.Frame);   // the Controls tab builds its rows in Start
            return Ui.Find("Windows/SettingsWindow");
        }

        /// <summary>
        /// Every Controls change is expected in Settings without Apply. The Reset row runs in
        /// finally, and the asserts after it check that both Settings and the slider are back at
        /// the defaults.
        /// </summary>
        [Fact]
        public void ControlsTabWritesSpeedsInvertColourAndKeysAndResets()
        {
            Transform window = OpenSettings();
            window.Find("Tabs/Controls").GetComponent<Button>().onClick.Invoke();
            Transform controls = window.Find("ControlsContent");
            Assert.True(controls.gameObject.activeInHierarchy);
            try
            {
                controls.Find("Row_Move speed (WASD)").GetComponentInChildren<Slider>().value = 10f;
                Assert.Equal(10f, Settings.PanSpeed);
                controls.Find("Row_Invert Y axis").GetComponentInChildren<Toggle>().isOn = true;
                Assert.True(Settings.InvertY);

                // The colour wheel: a pick on the wheel's right rim is pure hue 0, then a typed hex.
                controls.Find("Row_Background colour").GetComponentInChildren<Button>().onClick.Invoke();
                Transform picker = Ui.Find("ColourWheelPicker");
                RectTransform wheel = (RectTransform)picker.Find("Panel/Wheel");
                // The rim point is the rect's centre plus half its width along x, turned into
                // world space; for a wheel 200 wide that is 100 units right of the centre, at full
                // radius, hence hue 0 and saturation 1.
                Vector3 rim = wheel.TransformPoint(wheel.rect.center + new Vector2(wheel.rect.width / 2f, 0f));
                wheel.GetComponent<UnityEngine.EventSystems.IPointerDownHandler>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = rim });
                // Only hue and saturation are checked and the brightness is discarded, so whatever
                // brightness the wheel keeps does not matter here.
                Color.RGBToHSV(Settings.CameraBackgroundColor, out float hue, out float saturation, out _);
                Assert.Equal(0f, hue, 2);
                Assert.Equal(1f, saturation, 2);
                // The typed hex has no leading #, and each pair becomes one byte (0x10, 0x20,
                // 0x30) with alpha 0xff; the camera's background must then follow the setting.
                picker.GetComponentInChildren<TMP_InputField>().onEndEdit.Invoke("102030");
                Assert.Equal(new Color32(0x10, 0x20, 0x30, 0xff), (Color32)Settings.CameraBackgroundColor);
                Assert.Equal(Settings.CameraBackgroundColor, Camera.main.backgroundColor);

                // A click on a key binding, then the key to bind.
                Button rotateLeft = controls.Find("Row_Robot rotate left").GetComponentInChildren<Button>();
                rotateLeft.onClick.Invoke();
                // The press comes after the click that sets the button waiting for a key, and the
                // frame step lets the binding read it; the stored name is the lower-case "q".
                InputSimulation.Press(Key.Q);
                Player.Step(1, Scene.Frame);
                Assert.Equal("q", Settings.RotateLeftKey);
                Assert.Equal("q", rotateLeft.GetComponentInChildren<TMP_Text>().text);
            }
            finally
            {
                // Reset runs even when an assertion above fails, so later tests start from default
                // speeds, axis, colour and keys.
                controls.Find("Row_Reset").GetComponentInChildren<Button>().onClick.Invoke();
            }
            Assert.Equal(Settings.Defaults.PanSpeed, Settings.PanSpeed);
            Assert.Equal(Settings.Defaults.PanSpeed, controls.Find("Row_Move speed (WASD)").GetComponentInChildren<Slider>().value);
            Assert.False(Settings.InvertY);
            Assert.Equal(Settings.Defaults.RotateLeftKey, Settings.RotateLeftKey);
            // After reset the camera still matches the setting, whatever the default colour is.
            Assert.Equal(Settings.CameraBackgroundColor, Camera.main.backgroundColor);
            window.GetComponent<SettingsWindow>().Cancel();
        }

        /// <summary>
        /// Folder fields take effect as soon as editing ends. The Python path is held in the window
        /// until Apply or Save, and Cancel drops it.
        /// </summary>
        [Fact]
        public void FoldersFillFromHomeAndInterpreterPathsWaitForApplyOrSave()
        {
            Transform window = OpenSettings();
            // A fresh temporary home has robots and worlds subfolders but no objects folder, so
            // filling from home is checked for both a present and an absent subfolder.
            string home = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(home, "robots"));
            Directory.CreateDirectory(Path.Combine(home, "worlds"));
            string python = Path.Combine(home, "python3");
            // An empty file is enough, because the Python field checks that the path exists; the
            // missing path later is refused.
            File.WriteAllText(python, "");
            Button apply = window.Find("Apply").GetComponent<Button>();
            // The stored path from before the test, put back in finally.
            string before = Settings.PythonPath;
            try
            {
                window.Find("Tabs/Folders").GetComponent<Button>().onClick.Invoke();
                Transform folders = window.Find("FoldersContent");
                Assert.True(folders.gameObject.activeInHierarchy);
                folders.Find("Home").GetComponentInChildren<TMP_InputField>().onEndEdit.Invoke(home);
                Assert.Equal(home, Settings.GetDirectory(Settings.DirectoryKind.Home));
                Assert.Equal(Path.Combine(home, "robots"), Settings.GetDirectory(Settings.DirectoryKind.Robot));
                Assert.Equal(Path.Combine(home, "worlds"), folders.Find("World").GetComponentInChildren<TMP_InputField>().text);
                // With no objects subfolder, Object stays empty rather than pointing at a missing
                // folder.
                Assert.Equal("", Settings.GetDirectory(Settings.DirectoryKind.Object));
                Dialog.Answer(home, () => folders.Find("Object/Browse").GetComponent<Button>().onClick.Invoke());
                Assert.Equal(home, Settings.GetDirectory(Settings.DirectoryKind.Object));
                // An empty answer from the dialog counts as a cancel and must leave the earlier
                // choice in place.
                Dialog.Answer("", () => folders.Find("Object/Browse").GetComponent<Button>().onClick.Invoke());   // cancelled
                Assert.Equal(home, Settings.GetDirectory(Settings.DirectoryKind.Object));

                window.Find("Tabs/Interpreter").GetComponent<Button>().onClick.Invoke();
                TMP_InputField pythonField = window.Find("InterpreterContent/Python").GetComponentInChildren<TMP_InputField>();
                pythonField.onEndEdit.Invoke(python);
                // Apply becomes clickable once a pending change exists.
                Assert.True(apply.interactable);
                // The terminal is a program: its Browse asks for a file.
                string asked = Dialog.Answer(python, () => window.Find("InterpreterContent/Terminal/Browse").GetComponent<Button>().onClick.Invoke());
                // Dialog.Answer returns the prompt the dialog showed, and its prefix shows that a
                // file dialog was opened rather than a folder one.
                Assert.StartsWith("[Open file]", asked);
                Assert.Equal(python, window.Find("InterpreterContent/Terminal").GetComponentInChildren<TMP_InputField>().text);
                // Neither the edit nor the browse has reached Settings yet.
                Assert.Equal(before, Settings.PythonPath);
                window.Find("Cancel").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(before, Settings.PythonPath);
                Assert.False(window.gameObject.activeSelf);

                // The earlier pythonField and apply references are reused, so reopening is
                // expected to show the same window objects.
                window = OpenSettings();
                pythonField.onEndEdit.Invoke(python);
                // Apply stores the pending path and greys itself out again.
                apply.onClick.Invoke();
                Assert.Equal(python, Settings.PythonPath);
                Assert.False(apply.interactable);
                // A path to a file that does not exist is refused, and the field falls back to the
                // applied path.
                pythonField.onEndEdit.Invoke(Path.Combine(home, "missing"));
                Assert.Equal(python, pythonField.text);
                // Save closes the window and writes the interpreter path to PlayerPrefs under its
                // key.
                window.Find("Save").GetComponent<Button>().onClick.Invoke();
                Assert.False(window.gameObject.activeSelf);
                Assert.Equal(python, PlayerPrefs.GetString("terminal/py/loc"));
            }
            finally
            {
                // Clears every directory kind, restores the Python path and saves, so the
                // temporary home does not linger in PlayerPrefs for later tests.
                foreach (Settings.DirectoryKind kind in System.Enum.GetValues<Settings.DirectoryKind>()) Settings.SetDirectory(kind, "");
                Settings.PythonPath = before;
                Settings.Save();
                window.gameObject.SetActive(false);
            }
        }
    }
}
