/*
 * Checks that a Settings change is queued until Save writes it to PlayerPrefs, and that Load takes
 * stored values and keeps defaults for missing keys. The tests share PlayerPrefs, so the first one
 * puts the Python path back when it ends.
 */
using EyeSim;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void QueuedChangeIsKeptOnlyAfterSave()
        {
            string before = Settings.PythonPath;
            string modified = null;
            // The handler stays subscribed after the test.
            Settings.settingModified += name => modified = name;

            // The setter only raises settingModified with its key. The value is unchanged until
            // Save.
            Settings.PythonPath = "/opt/python/bin/python3";
            Assert.Equal("terminal/py/loc", modified);
            Assert.Equal(before, Settings.PythonPath);

            Settings.Save();
            Assert.Equal("/opt/python/bin/python3", Settings.PythonPath);
            Assert.Equal("/opt/python/bin/python3", PlayerPrefs.GetString("terminal/py/loc"));

            Settings.TerminalPath = "/usr/bin/xterm";
            // ClearCached drops the queued terminal path, so Save writes nothing under its key.
            Settings.ClearCached();
            Settings.Save();
            Assert.False(PlayerPrefs.HasKey("terminal/c/loc"));

            Settings.PythonPath = before;
            Settings.Save();
        }

        [Fact]
        public void LoadReadsStoredValuesAndKeepsDefaultsForMissingOnes()
        {
            PlayerPrefs.SetFloat("control/panSpeed", 7.5f);
            PlayerPrefs.SetString("control/cameraBackground", "#102030");
            // Deleting the key makes Load fall back to the default of 0.15.
            PlayerPrefs.DeleteKey("control/orbitSens");

            Settings.Load();

            Assert.Equal(7.5f, Settings.PanSpeed);
            // The hex string is read as RGB with full alpha.
            Assert.Equal(new Color32(0x10, 0x20, 0x30, 0xff), (Color32)Settings.CameraBackgroundColor);
            Assert.Equal(0.15f, Settings.OrbitSensitivity);
        }
    }
}
