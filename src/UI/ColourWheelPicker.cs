using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EyeSim.UI
{
    // A hue wheel with a value strip, and a box to type a hex the wheel can't
    // reach -- a colour wheel never lands on equal R, G and B, so the wheel alone
    // leaves the numbers unachievable, dark greys and creams above all.
    public class ColourWheelPicker : MonoBehaviour
    {
        /// <summary>
        /// The wheel texture is 128 pixels square and is drawn scaled to the 110-unit wheel.
        /// </summary>
        private const int TextureSize = 128;
        private const float WheelSize = 110f;
        // One border width, top, right, bottom and left.
        private const float Padding = 6f;
        /// <summary>
        /// With a 6-unit padding on each side: 110 + 2 × 6 = 122.
        /// </summary>
        private const float PanelWidth = WheelSize + 2f * Padding;
        private const float RowHeight = 16f;

        /// <summary>
        /// The single open picker, if any; opening a new one closes it.
        /// </summary>
        private static ColourWheelPicker open;

        // Drawn once and shared by every picker.
        private static Texture2D wheelTexture;

        private Action<Color> onChanged;

        private float hue;
        private float saturation;
        private float value;

        private RawImage wheel;
        private RectTransform marker;
        private Slider brightness;
        private Image swatch;
        private TMP_InputField hexField;

        // Opens the picker on its own overlay canvas under the anchor's root canvas,
        // closing any picker already open.
        public static void Open(RectTransform anchor, Color initial, Action<Color> onChanged)
        {
            if (open != null) open.Close();

            Canvas canvas = anchor.GetComponentInParent<Canvas>().rootCanvas;
            var host = new GameObject(
                "ColourWheelPicker", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            var hostRect = (RectTransform)host.transform;
            hostRect.SetParent(canvas.transform, false);
            hostRect.anchorMin = Vector2.zero;
            hostRect.anchorMax = Vector2.one;
            hostRect.offsetMin = hostRect.offsetMax = Vector2.zero;
            // Sorted above the rest of the UI so it never hides under a window.
            Canvas hostCanvas = host.GetComponent<Canvas>();
            hostCanvas.overrideSorting = true;
            // Above the other canvases, as long as none sorts at 1100 or higher.
            hostCanvas.sortingOrder = 1100;

            open = host.AddComponent<ColourWheelPicker>();
            open.onChanged = onChanged;
            open.Build(hostRect, anchor);
            // The initial colour is applied without notifying, so opening alone reports no change.
            open.SetColour(initial, false);
        }

        private void Close()
        {
            // Only clear the shared reference if it still points here, so a newer picker stays
            // registered.
            if (open == this) open = null;
            Destroy(gameObject);
        }

        // ---- colour state ------------------------------------------------

        private void SetColour(Color colour, bool notify)
        {
            // RGBToHSV overwrites all three fields, so a typed grey sets saturation to zero.
            Color.RGBToHSV(colour, out hue, out saturation, out value);
            Refresh(notify);
        }

        // Every control reads from one HSV model, so the wheel, the value strip and
        // the hex box can never disagree -- each is a view of the same (h, s, v).
        // The model is HSV, never RGB: RGB cannot say "brighter" without moving
        // hue and saturation too.
        private void Refresh(bool notify)
        {
            Color colour = Color.HSVToRGB(hue, saturation, value);

            // Hue 0..1 becomes an angle around the wheel, and saturation the distance from its
            // centre, e.g. saturation 1 puts the marker 55 units out, on the rim.
            float angle = hue * Mathf.PI * 2f;
            float radius = saturation * WheelSize * 0.5f;
            marker.anchoredPosition = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;

            // Tinting by value darkens the whole wheel, e.g. value 0.5 halves every channel.
            wheel.color = new Color(value, value, value, 1f);
            brightness.SetValueWithoutNotify(value);
            swatch.color = colour;

            // Never rewrite the box mid-typing -- it would fight the cursor.
            if (!hexField.isFocused)
            {
                hexField.SetTextWithoutNotify("#" + ColorUtility.ToHtmlStringRGB(colour));
            }

            if (notify) onChanged?.Invoke(colour);
        }

        private void PickOnWheel(PointerEventData data)
        {
            var rect = (RectTransform)wheel.transform;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    rect, data.position, data.pressEventCamera, out Vector2 local))
            {
                return;
            }

            Vector2 d = local - rect.rect.center;
            float half = rect.rect.width * 0.5f;
            // Atan2 gives -π..π; dividing by 2π and wrapping maps it to 0..1, so straight down
            // reads as hue 0.75.
            hue = Mathf.Repeat(Mathf.Atan2(d.y, d.x) / (Mathf.PI * 2f), 1f);
            // Clamp to the rim rather than beyond it: a drag that leaves the wheel
            // sits on the last saturated colour.
            saturation = Mathf.Clamp01(d.magnitude / half);
            // Picking on the wheel must never stay on black, where hue and
            // saturation show nothing, so black is answered with full value.
            if (value < 0.05f) value = 1f;

            Refresh(true);
        }

        // ---- the panel ---------------------------------------------------

        private void Build(RectTransform host, RectTransform anchor)
        {
            // A click anywhere outside the panel dismisses it, the way a popup
            // menu does; the panel itself sits on top and keeps its clicks.
            RectTransform blocker = NewChild(host, "Blocker", typeof(Image), typeof(Button));
            Stretch(blocker);
            // Fully transparent but still a raycast target, so it catches the clicks that fall
            // outside the panel.
            blocker.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            blocker.GetComponent<Button>().onClick.AddListener(Close);

            RectTransform panel = NewChild(host, "Panel",
                typeof(Image), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            panel.GetComponent<Image>().color = new Color(0.93f, 0.93f, 0.93f, 1f);
            var layout = panel.GetComponent<VerticalLayoutGroup>();
            int border = Mathf.RoundToInt(Padding);
            layout.padding = new RectOffset(border, border, border, border);
            layout.spacing = 4f;
            layout.childControlWidth = layout.childControlHeight = true;
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = false;
            panel.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // Pivot top-left so the panel grows rightwards and downwards from the
            // point it is placed at.
            panel.anchorMin = panel.anchorMax = new Vector2(0.5f, 0.5f);
            panel.pivot = new Vector2(0f, 1f);
            // The width is fixed; it never follows the hex row's text.
            panel.sizeDelta = new Vector2(PanelWidth, 0f);

            RectTransform wheelRect = NewChild(panel, "Wheel",
                typeof(RawImage), typeof(LayoutElement), typeof(WheelInput));
            Fixed(wheelRect, WheelSize, WheelSize);
            wheel = wheelRect.GetComponent<RawImage>();
            wheel.texture = WheelTexture();
            wheelRect.GetComponent<WheelInput>().picked = PickOnWheel;

            marker = NewChild(wheelRect, "Marker", typeof(Image));
            marker.sizeDelta = new Vector2(6f, 6f);
            marker.GetComponent<Image>().color = Color.black;
            marker.GetComponent<Image>().raycastTarget = false;
            RectTransform markerDot = NewChild(marker, "Inner", typeof(Image));
            markerDot.sizeDelta = new Vector2(3f, 3f);
            markerDot.GetComponent<Image>().raycastTarget = false;

            // A brightness strip under the wheel, as wide as the wheel.
            GameObject stripObject = DefaultControls.CreateSlider(default);
            // The strip maps value 0..1 straight onto the slider, with black at the left.
            stripObject.transform.SetParent(panel, false);
            Fixed((RectTransform)stripObject.transform, WheelSize, 12f);
            brightness = stripObject.GetComponent<Slider>();
            brightness.minValue = 0f;
            brightness.maxValue = 1f;
            brightness.onValueChanged.AddListener(v =>
            {
                value = v;
                Refresh(true);
            });

            RectTransform row = NewChild(panel, "Row", typeof(HorizontalLayoutGroup), typeof(LayoutElement));
            Fixed(row, WheelSize, RowHeight);
            var rowLayout = row.GetComponent<HorizontalLayoutGroup>();
            rowLayout.spacing = 3f;
            rowLayout.childControlWidth = rowLayout.childControlHeight = true;
            rowLayout.childForceExpandWidth = false;
            rowLayout.childForceExpandHeight = true;

            RectTransform swatchRect = NewChild(row, "Swatch", typeof(Image), typeof(LayoutElement));
            swatchRect.GetComponent<LayoutElement>().preferredWidth = RowHeight;
            swatch = swatchRect.GetComponent<Image>();
            swatch.raycastTarget = false;

            GameObject hexObject = TMP_DefaultControls.CreateInputField(default);
            hexObject.transform.SetParent(row, false);
            // The box takes whatever width the swatch and the button leave: flexible,
            // with no preferred width of its own, so typed text never widens the row.
            var hexLayout = hexObject.AddComponent<LayoutElement>();
            hexLayout.flexibleWidth = 1f;
            hexLayout.preferredWidth = 0f;
            hexField = hexObject.GetComponent<TMP_InputField>();
            // Seven characters: "#" and six hex digits.
            hexField.characterLimit = 7;
            hexField.pointSize = 9f;
            // The text and placeholder carry their own font sizes too.
            foreach (TMP_Text field in hexObject.GetComponentsInChildren<TMP_Text>(true))
            {
                field.fontSize = 9f;
            }
            hexField.onEndEdit.AddListener(text =>
            {
                // A leading "#" is optional; alpha digits typed in are accepted by the parser, but
                // only RGB is kept once written back.
                if (ColorUtility.TryParseHtmlString(text.StartsWith("#") ? text : "#" + text, out Color parsed))
                {
                    SetColour(parsed, true);
                }
                else
                {
                    // Not hex; put the current value back rather than leaving
                    // the typed garbage on display
                    Refresh(false);
                }
            });

            GameObject doneObject = TMP_DefaultControls.CreateButton(default);
            doneObject.transform.SetParent(row, false);
            // Wider than the swatch, so the label never clips against the row's edge.
            doneObject.AddComponent<LayoutElement>().preferredWidth = 34f;
            TMP_Text doneLabel = doneObject.GetComponentInChildren<TMP_Text>();
            doneLabel.text = "Done";
            doneLabel.fontSize = 9f;
            doneObject.GetComponent<Button>().onClick.AddListener(Close);

            PlaceNextTo(panel, host, anchor);
        }

        // Below the anchor's bottom-left corner, kept inside the host.
        private static void PlaceNextTo(RectTransform panel, RectTransform host, RectTransform anchor)
        {
            // Lay the panel out first, so its size is current.
            LayoutRebuilder.ForceRebuildLayoutImmediate(panel);

            var corners = new Vector3[4];
            anchor.GetWorldCorners(corners);
            // The anchor's bottom-left corner (corner 0) in host space.
            Vector3 bottomLeft = host.InverseTransformPoint(corners[0]);

            Rect space = host.rect;
            Vector2 size = panel.rect.size;
            // The panel is shifted left if it would overflow the right edge; if it is wider than
            // the host, xMin wins.
            float x = Mathf.Clamp(bottomLeft.x, space.xMin, space.xMax - size.x);
            // Two units below the anchor, and raised when its bottom would fall under the host;
            // the pivot is at the top, so y is the panel's top edge.
            float y = Mathf.Clamp(
                bottomLeft.y - 2f,
                space.yMin + size.y,
                space.yMax);
            panel.localPosition = new Vector3(x, y, 0f);
        }

        // ---- drawing -----------------------------------------------------

        // The wheel is drawn by hand rather than shipped as an asset: hue around,
        // saturation out to the rim. Brightness comes from tinting the RawImage,
        // so one texture serves every value.
        private static Texture2D WheelTexture()
        {
            // Built lazily on first use and then reused.
            if (wheelTexture != null) return wheelTexture;

            wheelTexture = new Texture2D(TextureSize, TextureSize, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp,
                filterMode = FilterMode.Bilinear,
                name = "ColourWheel"
            };

            var pixels = new Color32[TextureSize * TextureSize];
            // The centre of the pixel grid: 63.5 for 128 pixels, so radius 1 is the rim.
            float half = TextureSize * 0.5f - 0.5f;
            for (int y = 0; y < TextureSize; y++)
            {
                for (int x = 0; x < TextureSize; x++)
                {
                    float dx = x - half;
                    float dy = y - half;
                    float radius = Mathf.Sqrt(dx * dx + dy * dy) / half;
                    Color colour = Color.HSVToRGB(
                        Mathf.Repeat(Mathf.Atan2(dy, dx) / (Mathf.PI * 2f), 1f),
                        Mathf.Clamp01(radius),
                        1f);
                    // Fade out over the last pixel at the rim, so the edge is smooth.
                    colour.a = Mathf.Clamp01((1f - radius) * half);
                    // Alpha falls to zero outside the rim, so the square texture reads as a disc.
                    pixels[y * TextureSize + x] = colour;
                }
            }

            wheelTexture.SetPixels32(pixels);
            wheelTexture.Apply();
            return wheelTexture;
        }

        private static RectTransform NewChild(RectTransform parent, string name, params Type[] components)
        {
            var all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            components.CopyTo(all, 1);
            // The child takes the parent's layer so it renders and raycasts together with it.
            var child = (RectTransform)new GameObject(name, all) { layer = parent.gameObject.layer }.transform;
            child.SetParent(parent, false);
            return child;
        }

        private static void Stretch(RectTransform rt)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Pins the size for the layout groups by setting min and preferred to the same value.
        /// </summary>
        private static void Fixed(RectTransform rt, float width, float height)
        {
            var layout = rt.GetComponent<LayoutElement>();
            if (layout == null) layout = rt.gameObject.AddComponent<LayoutElement>();
            layout.minWidth = layout.preferredWidth = width;
            layout.minHeight = layout.preferredHeight = height;
        }
    }

    // Forwards a press or a drag on its RawImage to the picker.
    internal class WheelInput : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public Action<PointerEventData> picked;

        public void OnPointerDown(PointerEventData eventData) => picked?.Invoke(eventData);
        public void OnDrag(PointerEventData eventData) => picked?.Invoke(eventData);
    }
}
