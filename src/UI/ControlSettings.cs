/*
 * Builds the Controls settings panel in code when it starts, as a vertical list of rows, each with
 * a fixed-width label and one control. Each control reads its value through a getter delegate,
 * writes through a setter delegate, and registers a refresher closure in a shared list. RefreshAll
 * runs those closures when the settings cache is cleared or after a reset, so the widgets show the
 * stored values again without calling their setters. Keybind rows share one armed-rebind slot: a
 * click arms a row, and Update records the next key pressed for it.
 */
using System.Collections.Generic;
using EyeSim.Interactions;
using EyeSim.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Builds the Controls settings UI at runtime (no prefab editing).
    /// One consistent row: [label fixed width] [controls flex]
    /// Labels are plain TMP text — no color tint the tab might change.
    /// </summary>
    public class ControlSettings : MonoBehaviour
    {
        /// <summary>
        /// Default row height, also used as the square width of the toggle box; ValW is the width
        /// of a slider's numeric readout and FS the shared font size.
        /// </summary>
        private const float RowH   = 21f;
        private const float LabelW = 115f;
        private const float ValW   = 42f;
        private const int   FS     = 11;

        /// <summary>
        /// One closure per control, added while the UI is built; each one re-reads its getter and
        /// updates the widget.
        /// </summary>
        private readonly List<System.Action> refreshers = new List<System.Action>();
        /// <summary>
        /// Row waiting for a key press, or null when no rebind is armed; it is always set and
        /// cleared together with rebindingKey.
        /// </summary>
        private KeybindRow rebindingRow;
        private string rebindingKey;

        private void Start()
        {
            // The UI is built before subscribing, so refreshers exist before any cache-cleared
            // event can run them.
            BuildUI();
            Settings.settingsCacheCleared += RefreshAll;
        }

        private void OnDestroy()
        {
            // The event is reached through the Settings type and keeps a delegate to this
            // component, so it must be removed here.
            Settings.settingsCacheCleared -= RefreshAll;
        }

        private void Update()
        {
            // Nothing is done per frame unless a keybind row has been armed by a click.
            if (rebindingRow == null) return;
            var kb = Keyboard.current;
            // With no keyboard the row stays armed until a keyboard appears.
            if (kb == null) return;
            foreach (var key in kb.allKeys)
            {
                // Only the first key found pressed this frame is used, because the loop breaks
                // after handling it.
                if (key == null || !key.wasPressedThisFrame) continue;
                // Escape cancels and puts the saved binding back on the button instead of storing
                // Escape.
                if (key.keyCode == Key.Escape)
                    rebindingRow.SetDisplay(Settings.GetString(rebindingKey));
                else
                {
                    // The input system's key name is the stored value and is also what the button
                    // shows.
                    Settings.SetStringImmediate(rebindingKey, key.name);
                    rebindingRow.SetDisplay(key.name);
                }
                // Disarming here makes the next key press go to normal input again.
                rebindingRow = null;
                rebindingKey = null;
                break;
            }
        }

        private void RefreshAll()
        {
            // Each closure updates its widget without firing change listeners, so refreshing never
            // writes settings back, except for the colour row, whose closure also calls its
            // setter.
            foreach (var r in refreshers) r();
        }

        /// <summary>
        /// Holds a keybind button and its text so a rebind can update the text from Update or from
        /// another row's click.
        /// </summary>
        private class KeybindRow
        {
            public Button Btn;
            public TextMeshProUGUI Lbl;
            public void SetDisplay(string s) => Lbl.text = s;
        }

        // =========================================================
        // BUILD
        // =========================================================
        private void BuildUI()
        {
            // Removes existing children from the last index down so the indices left to visit stay
            // valid; DestroyImmediate removes them before the new rows are added.
            for (int i = transform.childCount - 1; i >= 0; i--)
                DestroyImmediate(transform.GetChild(i).gameObject);

            // Reuses a layout group already on the object, or adds one.
            var vlg = gameObject.GetComponent<VerticalLayoutGroup>();
            if (vlg == null) vlg = gameObject.AddComponent<VerticalLayoutGroup>();
            vlg.padding              = new RectOffset(8, 8, 8, 8);
            vlg.spacing              = 3f;
            vlg.childAlignment       = TextAnchor.UpperLeft;
            // Rows stretch to full width but keep their own LayoutElement height, because height
            // expansion is off.
            vlg.childForceExpandWidth = true;
            vlg.childForceExpandHeight = false;
            vlg.childControlWidth    = true;
            vlg.childControlHeight   = true;

            Header("Camera");
            Slider("Move speed (WASD)",
                1f, 20f,
                () => Settings.PanSpeed,
                v => Settings.PanSpeed = v,
                "0.0");
            Slider("Orbit sensitivity",
                0.02f, 0.6f,
                () => Settings.OrbitSensitivity,
                v => Settings.OrbitSensitivity = v,
                "0.00");
            Slider("Scroll zoom speed",
                0.1f, 10f,
                () => Settings.ScrollZoomSpeed,
                v => Settings.ScrollZoomSpeed = v,
                "0.0");
            Toggle("Invert Y axis",
                () => Settings.InvertY,
                v => Settings.InvertY = v);
            Toggle("Trackpad mode",
                () => Settings.TrackpadMode,
                v => Settings.TrackpadMode = v);
            // The setter also asks the camera controller, if one exists, to reapply the colour, so
            // a change shows at once.
            ColourRow("Background colour",
                () => Settings.CameraBackgroundColor,
                c => { Settings.CameraBackgroundColor = c;
                       Singleton<CameraController>.Instance?.ApplyBackgroundColor(); });

            Header("Keybinds");
            // The second argument is the settings key under which the key name is read and stored.
            Keybind("Robot rotate left",     "control/key/rotL");
            Keybind("Robot rotate right",    "control/key/rotR");
            Keybind("Reset (Cmd/Ctrl+)",    "control/key/reset");
            // The reset row is added last, so it sits at the bottom of the list.
            ResetBtn();
        }

        // =========================================================
        // ROW HELPERS
        // =========================================================
        private RectTransform Row(string name, float h = -1f)
        {
            var go = new GameObject(name, typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            var rt = (RectTransform)go.transform;
            rt.SetParent(transform, false);
            // Any height of zero or less falls back to RowH; Header passes 18 and ResetBtn passes
            // 23.
            float height = h > 0 ? h : RowH;
            var le = go.AddComponent<LayoutElement>();
            le.minHeight = height;
            le.preferredHeight = height;
            // A flexible width of 1 lets the parent layout stretch the row across the panel.
            le.flexibleWidth   = 1f;
            return rt;
        }

        private void Header(string text)
        {
            var rt = Row("Hdr_" + text, 18f);
            // A faint translucent fill sets header rows apart from control rows.
            rt.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.07f);
            var go = new GameObject("Text", typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            go.transform.SetParent(rt, false);
            Fill((RectTransform)go.transform);
            var t = go.AddComponent<TextMeshProUGUI>();
            t.text = text; t.fontSize = FS;
            t.fontStyle = FontStyles.Bold;
            t.color = new Color(0.1f, 0.1f, 0.1f);
            t.alignment = TextAlignmentOptions.MidlineLeft;
            t.enableWordWrapping = false;
            t.margin = new Vector4(4, 0, 0, 0);
        }

        private void Slider(string label,
            float min, float max,
            System.Func<float> get, System.Action<float> set, string fmt)
        {
            var row = Row("Row_" + label);
            // Gives the row a horizontal layout so label, slider and readout sit side by side.
            AddHLG(row.gameObject);

            Label(row, label);

            var go = DefaultControls.CreateSlider(default);
            go.layer = LayerMask.NameToLayer("UI");
            go.transform.SetParent(row, false);
            // Layer 5 is applied to the whole subtree, because the default slider comes with child
            // objects.
            SetLayerRecursive(go, 5);
            var le = go.AddComponent<LayoutElement>();
            le.flexibleWidth = 1f; le.minWidth = 80f;

            var sl = go.GetComponent<Slider>();
            sl.minValue = min;
            sl.maxValue = max;
            // Only the shown value is clamped: a stored 25 for move speed shows as 20, and the
            // setting stays unchanged until the slider moves.
            sl.value = Mathf.Clamp(get(), min, max);
            var valGo = new GameObject("Val", typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            valGo.transform.SetParent(row, false);
            var valLe = valGo.AddComponent<LayoutElement>();
            valLe.minWidth = ValW; valLe.preferredWidth = ValW;
            var valTxt = valGo.AddComponent<TextMeshProUGUI>();
            // The format string sets the readout's precision, so with "0.0" a value of 3.46 shows
            // as "3.5".
            valTxt.text = sl.value.ToString(fmt);
            valTxt.fontSize = 10f;
            valTxt.color = new Color(0.30f, 0.30f, 0.30f);
            valTxt.alignment = TextAlignmentOptions.MidlineRight;
            valTxt.enableWordWrapping = false;

            // Dragging writes the setting at once and updates the readout.
            sl.onValueChanged.AddListener(v =>
            {
                set(v); valTxt.text = v.ToString(fmt);
            });
            refreshers.Add(() =>
            {
                float cv = Mathf.Clamp(get(), min, max);
                // Setting without notify keeps onValueChanged from firing, so a refresh does not
                // call the setter.
                sl.SetValueWithoutNotify(cv);
                valTxt.text = cv.ToString(fmt);
            });
        }

        private void Toggle(string label, System.Func<bool> get, System.Action<bool> set)
        {
            var row = Row("Row_" + label);
            AddHLG(row.gameObject);

            Label(row, label);

            var go = DefaultControls.CreateToggle(default);
            go.layer = LayerMask.NameToLayer("UI");
            go.transform.SetParent(row, false);
            SetLayerRecursive(go, 5);
            // The default toggle's built-in text is removed because the row's own Label supplies
            // the caption.
            var textLabel = go.transform.Find("Label");
            if (textLabel != null)
                DestroyImmediate(textLabel.gameObject);
            var le = go.AddComponent<LayoutElement>();
            // The toggle takes a square slot RowH wide, so the label keeps its fixed width.
            le.minWidth = RowH; le.preferredWidth = RowH;

            // Slightly stronger checkbox tinting keeps the toggle visible on
            // the light settings background without changing layout.
            var boxBg = go.transform.Find("Background")?.GetComponent<Image>();
            if (boxBg != null)
                boxBg.color = new Color(0.72f, 0.72f, 0.72f);
            var checkmark = go.transform.Find("Background/Checkmark")?.GetComponent<Image>();
            if (checkmark != null)
                checkmark.color = new Color(0.18f, 0.42f, 0.90f);

            var tog = go.GetComponent<Toggle>();
            // isOn is set before the listener is added, so the starting value does not call the
            // setter.
            tog.isOn = get();
            tog.onValueChanged.AddListener(v => set(v));
            refreshers.Add(() => tog.SetIsOnWithoutNotify(get()));
        }

        /// <summary>Settings row holding a colour-code swatch button that opens
        /// the colour wheel picker.</summary>
        private void ColourRow(string label, System.Func<Color> get, System.Action<Color> set)
        {
            var row = Row("Row_" + label);
            AddHLG(row.gameObject);
            Label(row, label);

            // A button whose background image doubles as the colour swatch.
            var bgo = DefaultControls.CreateButton(default);
            bgo.layer = LayerMask.NameToLayer("UI");
            bgo.transform.SetParent(row, false);
            SetLayerRecursive(bgo, 5);
            var bge = bgo.AddComponent<LayoutElement>();
            bge.flexibleWidth = 1f; bge.minWidth = 50f;
            // The default button's children are removed so a TMP text child can replace them.
            for (int i = bgo.transform.childCount - 1; i >= 0; i--)
                DestroyImmediate(bgo.transform.GetChild(i).gameObject);
            var swatch = bgo.GetComponent<Image>();
            var hgo = new GameObject("Text", typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            hgo.transform.SetParent(bgo.transform, false);
            Fill((RectTransform)hgo.transform);
            var bt = hgo.AddComponent<TextMeshProUGUI>();
            bt.fontSize = FS;
            bt.alignment = TextAlignmentOptions.Center;
            bt.enableWordWrapping = false;

            void Refresh(Color c)
            {
                swatch.color = c;
                // The hex code has no alpha, so pure red shows as "#FF0000".
                bt.text = "#" + ColorUtility.ToHtmlStringRGB(c);
                // Weighted brightness picks a readable text colour: yellow (1,1,0) gives 0.886,
                // above 0.5, so black; blue (0,0,1) gives 0.114, so white.
                bt.color = (0.299f * c.r + 0.587f * c.g + 0.114f * c.b) > 0.5f
                    ? Color.black : Color.white;
            }
            Refresh(get());
            // The picker opens at the button with the current colour, and each colour it returns
            // is stored and shown on the swatch.
            bgo.GetComponent<Button>().onClick.AddListener(() =>
                ColourWheelPicker.Open((RectTransform)bgo.transform, get(), c =>
                {
                    set(c);
                    Refresh(c);
                }));
            // Besides redrawing, the refresher calls the setter with the stored colour, so side
            // effects such as reapplying the camera background run again.
            refreshers.Add(() => { Refresh(get()); set(get()); });
        }

        private void Keybind(string label, string settingKey)
        {
            var row = Row("Row_" + label);
            AddHLG(row.gameObject);
            Label(row, label);

            var go = DefaultControls.CreateButton(default);
            go.layer = LayerMask.NameToLayer("UI");
            go.transform.SetParent(row, false);
            SetLayerRecursive(go, 5);
            var le = go.AddComponent<LayoutElement>();
            le.flexibleWidth = 1f; le.minWidth = 50f;

            // Default children are removed so the button shows only the key name text added below.
            for (int i = go.transform.childCount - 1; i >= 0; i--)
                DestroyImmediate(go.transform.GetChild(i).gameObject);

            var textGo = new GameObject("Text", typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            textGo.transform.SetParent(go.transform, false);
            Fill((RectTransform)textGo.transform);
            var lbl = textGo.AddComponent<TextMeshProUGUI>();
            // The button starts with the saved key name for this setting key.
            lbl.text = Settings.GetString(settingKey);
            lbl.fontSize = FS;
            lbl.color = Color.black;
            lbl.alignment = TextAlignmentOptions.Center;
            lbl.enableWordWrapping = false;

            var keybindRow = new KeybindRow
            {
                Btn = go.GetComponent<Button>(),
                Lbl = lbl
            };

            // A click only arms the rebind. Update performs the binding on the next key press, and
            // a row clicked earlier is replaced and shows its saved key again.
            keybindRow.Btn.onClick.AddListener(() =>
            {
                // If another row was armed, it gets its saved key back before this row takes over;
                // clicking the same row again just re-arms it.
                rebindingRow?.SetDisplay(Settings.GetString(rebindingKey));
                rebindingRow = keybindRow;
                rebindingKey = settingKey;
                // The ellipsis marks the row as waiting for a key until Update or Escape replaces
                // it.
                keybindRow.SetDisplay("…");
            });
            // The refresher shows the saved binding again, which also clears an armed row's
            // ellipsis, though the row stays armed.
            refreshers.Add(() => keybindRow.SetDisplay(Settings.GetString(settingKey)));
        }

        private void ResetBtn()
        {
            var row = Row("Row_Reset", 23f);
            // Width expansion is off in this group, so the 110-wide button keeps its size and sits
            // at the right edge.
            AddHLG(row.gameObject).childAlignment = TextAnchor.MiddleRight;

            var go = DefaultControls.CreateButton(default);
            go.layer = LayerMask.NameToLayer("UI");
            go.transform.SetParent(row, false);
            SetLayerRecursive(go, 5);
            var le = go.AddComponent<LayoutElement>();
            le.preferredWidth = 110f; le.minWidth = 110f;

            for (int i = go.transform.childCount - 1; i >= 0; i--)
                DestroyImmediate(go.transform.GetChild(i).gameObject);

            var textGo = new GameObject("Text", typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            textGo.transform.SetParent(go.transform, false);
            Fill((RectTransform)textGo.transform);
            var lbl = textGo.AddComponent<TextMeshProUGUI>();
            lbl.text = "Reset to defaults";
            lbl.fontSize = FS;
            lbl.color = Color.black;
            lbl.alignment = TextAlignmentOptions.Center;
            lbl.enableWordWrapping = false;

            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                // After the reset, every row is refreshed here directly, so the widgets match the
                // reset values.
                Settings.ResetControls();
                RefreshAll();
            });
        }

        // =========================================================
        // SHARED BUILD UTILITIES
        // =========================================================
        /// <summary>Plain text label, fixed width, left aligned, no color forcing.</summary>
        private void Label(RectTransform parent, string text)
        {
            var go = new GameObject("Lbl", typeof(RectTransform))
                { layer = LayerMask.NameToLayer("UI") };
            go.transform.SetParent(parent, false);
            var le = go.AddComponent<LayoutElement>();
            // Every label has the same fixed width, so controls line up in one column across rows.
            le.minWidth = LabelW; le.preferredWidth = LabelW;
            var t = go.AddComponent<TextMeshProUGUI>();
            t.text = text; t.fontSize = FS;
            t.color = new Color(0.15f, 0.15f, 0.15f);
            t.alignment = TextAlignmentOptions.MidlineLeft;
            t.enableWordWrapping = false;
        }

        private HorizontalLayoutGroup AddHLG(GameObject go)
        {
            var hlg = go.AddComponent<HorizontalLayoutGroup>();
            // With forced width off, only children with a flexible width, such as sliders and
            // buttons, take up extra space, while labels keep their fixed width.
            hlg.childForceExpandWidth = false;
            hlg.childForceExpandHeight = true;
            hlg.childControlWidth = true;
            hlg.childControlHeight = true;
            hlg.spacing = 4f;
            return hlg;
        }

        private void Fill(RectTransform rt)
        {
            // Stretches the anchors to the parent's corners with zero offsets, so the text covers
            // the whole button or header.
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero; rt.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Sets the layer on the object and then on each descendant, depth first.
        /// </summary>
        private static void SetLayerRecursive(GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform c in go.transform)
                SetLayerRecursive(c.gameObject, layer);
        }
    }
}
