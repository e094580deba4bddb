using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EyeSim.Logging;
using UnityEngine;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim {
    /// <summary>
    /// Raised when a setting is used with the wrong type; it derives from ArgumentException so
    /// existing argument handlers catch it.
    /// </summary>
    public class InvalidTypeException : ArgumentException {
        public InvalidTypeException () : base () {}
        public InvalidTypeException (string message) : base (message) {}
        public InvalidTypeException (string message, Exception inner) : base (message, inner) {}
    }

    /// <summary>
    /// Settings
    /// </summary>
    /// <description>
    /// This module will serve to consolidate and DRY code by making settings and configurations
    /// accessible to all components via getter methods.
    /// </description>
    public static class Settings
    {
        // Event emitter
        public static event Action<string> settingModified;

        // Emits whenever the cached settings are flushed. Consumers that cached derived
        // state (key/path interpretations) should recompute there.
        public static event Action settingsCacheCleared;

        // Caches settings that have been modified
        private static List<(string name, string value)> cachedStringSettings = new List<(string, string)>();

        // All of an object's settings as keys and values
        private static Dictionary<string, string> stringSettings = new Dictionary<string, string>()
        {
            // Terminal
            ["terminal/c/loc"] = "",
            ["terminal/py/loc"] = "",

            // Filesystem
            ["dir/home"] = "",
            ["dir/world"] = "",
            ["dir/robot"] = "",
            ["dir/object"] = "",
            ["dir/simulation"] = "",

            // Controls - Keybinds
            ["control/key/rotL"] = "leftBracket",
            ["control/key/rotR"] = "rightBracket",
            ["control/key/reset"] = "r",

            // Controls - Palette
            ["control/cameraBackground"] = "#225E68"
        };

        // Caches settings that have been modified
        private static List<(string name, float value)> cachedFloatSettings = new List<(string, float)>();

        // All of an object's settings as keys and values
        private static Dictionary<string, float> floatSettings = new Dictionary<string, float> () {
            // Controls - Keyboard
            ["control/panSpeed"] = Defaults.PanSpeed,
            ["control/orbitSens"] = Defaults.OrbitSensitivity,
            ["control/zoomSpeed"] = Defaults.ScrollZoomSpeed
        };

        // Caches settings that have been modified
        private static List<(string name, int value)> cachedIntSettings = new List<(string, int)>();

        // All of an object's settings as keys and values
        private static Dictionary<string, int> intSettings = new Dictionary<string, int> () {
            // Terminal
            ["terminal/c/type"] = 0,

            // Controls
            ["control/invertY"] = Defaults.InvertY,
            ["control/trackpad"] = Defaults.TrackpadMode
        };

        // The directory settings a user can map onto subfolders of their chosen home folder
        public enum DirectoryKind { Home, World, Robot, Object, Simulation }

        // Establish an association between categories and folder settings
        private static string IdFor(DirectoryKind kind) {
            // Any kind not listed, including Simulation and out-of-range casts, maps to the
            // simulation folder.
            return kind switch {
                DirectoryKind.Home => Identifiers.HomeDirectory,
                DirectoryKind.World => Identifiers.WorldDirectory,
                DirectoryKind.Robot => Identifiers.RobotDirectory,
                DirectoryKind.Object => Identifiers.ObjectDirectory,
                _ => Identifiers.SimulationDirectory,
            };
        }

        // Retrieves a directory path 
        public static string GetDirectory(DirectoryKind kind) => GetString(IdFor(kind));
        
        // Sets a new directory
        public static void SetDirectory(DirectoryKind kind, string path) => SetStringImmediate(IdFor(kind), path ?? "");

        // Import and export each folder underneath the home path
        private static readonly (DirectoryKind kind, string folder)[] HomeSubfolders = {
            (DirectoryKind.Robot, "robots"),
            (DirectoryKind.World, "worlds"),
            (DirectoryKind.Object, "objects"),
            (DirectoryKind.Simulation, "examples-c"),
        };

        // Figure out which folder to open with a file dialog
        public static string StartDirectoryFor(DirectoryKind kind) {
            string specific = GetDirectory(kind);
            // A configured folder that was since deleted or moved is ignored rather than handed to
            // the dialog.
            if (!string.IsNullOrWhiteSpace(specific) && Directory.Exists(specific)) {
                return specific;
            }
            // Fall back to the home directory if the requested folder is invalid
            string home = GetDirectory(DirectoryKind.Home);
            if (!string.IsNullOrWhiteSpace(home) && Directory.Exists(home)) {
                return home;
            }
            // Empty string means no usable folder, leaving the dialog at its own default.
            return "";
        }

        // Default folders from home directory
        public static int PopulateFromHome(string home) {
            // Returns how many subfolders were found; e.g. a home with only robots and worlds
            // returns 2 and leaves the others unchanged.
            if (string.IsNullOrWhiteSpace(home) || !Directory.Exists(home)) {
                return 0;
            }
            int set = 0;
            foreach (var (kind, folder) in HomeSubfolders) {
                string candidate = Path.Combine(home, folder);
                if (Directory.Exists(candidate)) {
                    // Writes straight to PlayerPrefs, bypassing the Save cache and the
                    // settingModified event.
                    SetDirectory(kind, candidate);
                    set++;
                }   
            }
            return set;
        }

        // Represents common settings defaults
        public struct Defaults {
            // Trackpad-friendly keyboard speed in world units per second
            public const float PanSpeed = 4f;

            // Orbit-depth-scaled drag sensitivity. Lower feels slower/smoother.
            public const float OrbitSensitivity = 0.15f;

            // Fractional zoom change per scroll notch.
            public const float ScrollZoomSpeed = 0.05f;

            /// <summary>
            /// Booleans are stored as ints: 0 is false, any other value true.
            /// </summary>
            public const int InvertY = 0;
            public const int TrackpadMode = 0;
            public const string RotateLeftKey = "leftBracket";
            public const string RotateRightKey = "rightBracket";
            public const string ResetCameraKey = "r";
            public const string CameraBackground = "#225E68";
        }

        // For non-static access, return the unique identifiers used for settings
        public struct Identifiers {
            // Terminal
            public const string Terminal = "terminal/c/type";
            public const string TerminalPath = "terminal/c/loc";
            public const string PythonPath = "terminal/py/loc";
            
            // Filesystem
            public const string HomeDirectory = "dir/home";
            public const string WorldDirectory = "dir/world";
            public const string RobotDirectory = "dir/robot";
            public const string ObjectDirectory = "dir/object";
            public const string SimulationDirectory = "dir/simulation";

            // Controls - Camera movement actions
            public const string PanSpeed = "control/panSpeed";
            public const string OrbitSensitivity = "control/orbitSens";
            public const string ScrollZoomSpeed = "control/zoomSpeed";
            public const string InvertY = "control/invertY";
            public const string TrackpadMode = "control/trackpad";

            // Controls - Keyboard actions
            public const string RotateLeftKey = "control/key/rotL";
            public const string RotateRightKey = "control/key/rotR";
            public const string ResetCameraKey = "control/key/reset";

            // Controls - Color Palette
            public const string CameraBackground = "control/cameraBackground";
        }

        // Loads every known setting that has a stored value
        public static void Load () {
            // Load each stored string key
            var stringNames = stringSettings.Keys.ToList();
            // Keys are copied to a list first because assigning into the dictionary while
            // enumerating its keys would throw.
            foreach (var name in stringNames) {
                // Only keys already in the defaults are read, so stored keys unknown to this build
                // are ignored and missing ones keep their default.
                if (PlayerPrefs.HasKey (name)) {
                    stringSettings[name] = PlayerPrefs.GetString (name);
                }
            }

            // Load each stored float key
            var floatNames = floatSettings.Keys.ToList();
            foreach (var name in floatNames) {
                if (PlayerPrefs.HasKey (name)) {
                    floatSettings[name] = PlayerPrefs.GetFloat (name);
                }
            }

            // Load each stored int key
            var intNames = intSettings.Keys.ToList();
            foreach (var name in intNames) {
                if (PlayerPrefs.HasKey (name)) {
                    intSettings[name] = PlayerPrefs.GetInt (name);
                }
            }

            Logger.Verbose ("Settings loaded");
        }

        // Restores camera and keyboard controls to their configured defaults. Directory
        // history is deliberately left untouched so "Reset to Defaults" does not discard a
        // user's remembered locations.
        public static void ResetControls () {
            // These setters persist immediately, so a reset cannot be undone by discarding pending
            // changes.
            PanSpeed = Defaults.PanSpeed;
            OrbitSensitivity = Defaults.OrbitSensitivity;
            ScrollZoomSpeed = Defaults.ScrollZoomSpeed;
            InvertY = Defaults.InvertY != 0;
            TrackpadMode = Defaults.TrackpadMode != 0;
            RotateLeftKey = Defaults.RotateLeftKey;
            RotateRightKey = Defaults.RotateRightKey;
            ResetCameraKey = Defaults.ResetCameraKey;
            SetStringImmediate(Identifiers.CameraBackground, Defaults.CameraBackground);
        }

        // Applies and persists a float setting immediately, without the cache and
        // without raising settingModified. The Mathf.Approximately guard skips
        // writes when the value is unchanged.
        public static void SetFloatImmediate(string name, float value) {
            // Indexing throws KeyNotFoundException for a name not in the defaults; the Immediate
            // setters cannot add new settings.
            if (Mathf.Approximately(floatSettings[name], value)) {
                return;
            }
            floatSettings[name] = value;
            PlayerPrefs.SetFloat(name, value);
            PlayerPrefs.Save();
        }

        public static void SetIntImmediate(string name, int value) {
            if (intSettings[name] == value) {
                return;
            }
            intSettings[name] = value;
            PlayerPrefs.SetInt(name, value);
            PlayerPrefs.Save();
        }

        public static void SetStringImmediate(string name, string value) {
            if (stringSettings[name] == value) {
                return;
            }
            stringSettings[name] = value;
            PlayerPrefs.SetString(name, value);
            PlayerPrefs.Save();
        }

        // Applies and persists settings that have been modified
        public static void Save () {
            // Cached entries are applied in order, so if one name was set twice the later value
            // ends up stored.
            foreach (var (name, value) in cachedStringSettings) {
                stringSettings[name] = value;
                PlayerPrefs.SetString (name, value);
            }
            foreach (var (name, value) in cachedFloatSettings) {
                floatSettings[name] = value;
                PlayerPrefs.SetFloat (name, value);
            }
            foreach (var (name, value) in cachedIntSettings) {
                intSettings[name] = value;
                PlayerPrefs.SetInt (name, value);
            }

            // Actually save all of the keys
            PlayerPrefs.Save ();
            // Clearing raises settingsCacheCleared, so listeners recompute after values are
            // already applied.
            ClearCached ();

            Logger.Verbose ("Settings saved");
        }

        // Removes all keys stored within the local cache
        public static void ClearCached () {
            // Used alone this discards pending edits; the in-memory values were never changed, so
            // nothing needs restoring.
            cachedStringSettings.Clear ();
            cachedFloatSettings.Clear ();
            cachedIntSettings.Clear ();
            settingsCacheCleared?.Invoke();
            Logger.Verbose ("Cached settings cleared");
        }

        // Checks for a key in the settings string settings cache
        public static string GetString (string name) {
            return stringSettings[name];
        }

        // Sets the key of a string settings object to a new value, queues for save, and raises the modified event
        public static void SetString (string name, string value) {
            // Compares against the applied value, not pending ones, so setting a value back to the
            // stored one while a change is queued does not cancel the queued change.
            if (stringSettings[name] == value) {
                return;
            }

            // The new value is only queued; GetString keeps returning the old value until Save.
            cachedStringSettings.Add ((name, value));
            settingModified?.Invoke (name);
            Logger.Info ("Setting modified - " + name + ": " + value);
        }

        // Checks for a key in the settings float settings cache
        public static float GetFloat (string name) {
            return floatSettings[name];
        }

        // Sets the key of a float settings object to a new value, queues for save, and raises the modified event
        public static void SetFloat (string name, float value) {
            if (Mathf.Approximately(floatSettings[name], value)) {
                return;
            }

            cachedFloatSettings.Add ((name, value));
            settingModified?.Invoke (name);
            Logger.Info ($"Setting modified - {name}: {value}");
        }

        // Checks for a key in the settings int settings cache
        public static int GetInt (string name) {
            return intSettings[name];
        }

        // Sets the key of a int settings object to a new value, queues for save, and raises the modified event
        public static void SetInt (string name, int value) {
            if (intSettings[name] == value) {
                return;
            }

            cachedIntSettings.Add ((name, value));
            settingModified?.Invoke (name);
            Logger.Info ($"Setting modified - {name}: {value}");
        }

        // Terminal select
        //  -1 = None
        //  0 = Platform Default
        //  1+ = Assigned from a list
        public static int Terminal {
            // Unlike the camera settings below, the terminal and folder properties go through the
            // Save cache.
            get => GetInt (Identifiers.Terminal);
            set => SetInt (Identifiers.Terminal, value);
        }

        // Terminal path
        public static string TerminalPath {
            get => GetString (Identifiers.TerminalPath);
            set => SetString (Identifiers.TerminalPath, value);
        }

        // Python path
        public static string PythonPath {
            get => GetString (Identifiers.PythonPath);
            set => SetString (Identifiers.PythonPath, value);
        }

        // Home directory
        public static string HomeDirectory {
            get => GetString (Identifiers.HomeDirectory);
            set => SetString (Identifiers.HomeDirectory, value);
        }

        // World directory
        public static string WorldDirectory {
            get => GetString (Identifiers.WorldDirectory);
            set => SetString (Identifiers.WorldDirectory, value);
        }

        // Robot directory
        public static string RobotDirectory {
            get => GetString (Identifiers.RobotDirectory);
            set => SetString (Identifiers.RobotDirectory, value);
        }

        // Object directory
        public static string ObjectDirectory {
            get => GetString (Identifiers.ObjectDirectory);
            set => SetString (Identifiers.ObjectDirectory, value);
        }

        // Simulation directory
        public static string SimulationDirectory {
            get => GetString (Identifiers.SimulationDirectory);
            set => SetString (Identifiers.SimulationDirectory, value);
        }

        // World units per second for keyboard pan.
        public static float PanSpeed {
            get => GetFloat(Identifiers.PanSpeed);
            set => SetFloatImmediate(Identifiers.PanSpeed, value);
        }

        // Orbit sensitivity multiplier (radians-per-pixel before depth scaling).
        public static float OrbitSensitivity {
            get => GetFloat(Identifiers.OrbitSensitivity);
            set => SetFloatImmediate(Identifiers.OrbitSensitivity, value);
        }

        // Per-scroll-notch fractional zoom delta.
        public static float ScrollZoomSpeed {
            get => GetFloat(Identifiers.ScrollZoomSpeed);
            set => SetFloatImmediate(Identifiers.ScrollZoomSpeed, value);
        }

        // Flip vertical orbit direction.
        public static bool InvertY {
            get => GetInt(Identifiers.InvertY) != 0;
            set => SetIntImmediate(Identifiers.InvertY, value ? 1 : 0);
        }

        // Detect scroll deltas vs. primary-button-drag in one Scroll event for trackpads.
        public static bool TrackpadMode {
            get => GetInt(Identifiers.TrackpadMode) != 0;
            set => SetIntImmediate(Identifiers.TrackpadMode, value ? 1 : 0);
        }

        // Key bindings are stored as InputSystem.Key enum names.
        public static string RotateLeftKey {
            get => GetString(Identifiers.RotateLeftKey);
            set => SetStringImmediate(Identifiers.RotateLeftKey, value);
        }

        public static string RotateRightKey {
            get => GetString(Identifiers.RotateRightKey);
            set => SetStringImmediate(Identifiers.RotateRightKey, value);
        }

        public static string ResetCameraKey {
            get => GetString(Identifiers.ResetCameraKey);
            set => SetStringImmediate(Identifiers.ResetCameraKey, value);
        }

        // Camera background color, stored and round-tripped as HTML RGB (no alpha).
        public static Color CameraBackgroundColor {
            get {
                if (ColorUtility.TryParseHtmlString(GetString(Identifiers.CameraBackground), out var parsed)) {
                    return parsed;
                }
                // An unparsable stored value falls back to the default colour, and to black if
                // even that fails.
                return ColorUtility.TryParseHtmlString(Defaults.CameraBackground, out var fallback) ? fallback : Color.black;
            }
            // Alpha is dropped; e.g. a colour (1, 0.5, 0) is stored as "#FF8000".
            set => SetStringImmediate(Identifiers.CameraBackground, "#" + ColorUtility.ToHtmlStringRGB(value));
        }
    }
}
