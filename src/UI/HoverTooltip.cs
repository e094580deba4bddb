using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// Shows a one-line tooltip above or below any UI element while the pointer
    /// hovers it. The element needs a raycast target to be hoverable and must
    /// be rect-transformed (UI).
    /// </summary>
    public class HoverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private string message = "Tooltip";
        [SerializeField] private float fontSize = 12f;
        /// <summary>
        /// Rounded to whole units for RectOffset, so 6.4 becomes 6.
        /// </summary>
        [SerializeField] private Vector2 padding = new Vector2(6f, 3f);

        // Gap between the element and the tooltip.
        [SerializeField] private float gap = 4f;
        // Margin kept between the tooltip and the edge of the screen, so a
        // tooltip under an element at the screen edge never cuts off.
        [SerializeField] private float screenMargin = 4f;

        /// <summary>
        /// Built on the first hover and reused afterwards. It is null until then.
        /// </summary>
        private RectTransform label;

        // Reused corner buffers for GetWorldCorners.
        private readonly Vector3[] labelCorners = new Vector3[4];
        private readonly Vector3[] canvasCorners = new Vector3[4];

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (label == null)
            {
                BuildLabel();
            }
            // Activated before placement, since layout does not run on an inactive object.
            label.gameObject.SetActive(true);
            PlaceOnScreen();
        }

        /// <summary>
        /// Drop below the element horizontally centered, mirrored above it when
        /// the tooltip would leave the bottom of the screen, and slid to fit
        /// when it would leave a side. The pivot flips with the anchor so the
        /// gap mirrors too.
        /// </summary>
        private void PlaceOnScreen()
        {
            // First pass below the element; LayoutRebuilder resolves the
            // label's size immediately.
            label.anchorMin = label.anchorMax = new Vector2(0.5f, 0f);
            // A pivot on the top edge hangs the label below the element's bottom edge, one gap
            // lower.
            label.pivot = new Vector2(0.5f, 1f);
            label.anchoredPosition = new Vector2(0f, -gap);
            // Without the rebuild, the corners read below would use a stale size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(label);

            // The root canvas rect serves as the screen bounds.
            Canvas canvas = GetComponentInParent<Canvas>().rootCanvas;
            RectTransform canvasRect = (RectTransform)canvas.transform;
            canvasRect.GetWorldCorners(canvasCorners);
            // Converts the margin from canvas units to pixels, so 4 at scale factor 1.5 becomes 6
            // pixels.
            float margin = screenMargin * canvas.scaleFactor;

            // Flip above the element when the label leaves the bottom of the screen.
            label.GetWorldCorners(labelCorners);
            // GetWorldCorners gives corner 0 at bottom-left and corner 2 at top-right.
            if (labelCorners[0].y < canvasCorners[0].y + margin)
            {
                label.anchorMin = label.anchorMax = new Vector2(0.5f, 1f);
                label.pivot = new Vector2(0.5f, 0f);
                label.anchoredPosition = new Vector2(0f, gap);
                // Corners are read again so the slide uses the flipped position.
                label.GetWorldCorners(labelCorners);
            }

            // Horizontal slide, from whichever side ends up cut off.
            float slide = 0f;
            // Left overflow is checked first, so a label wider than the screen is pinned to the
            // left margin. A left edge at 1 with margin 4 slides 3 right.
            if (labelCorners[0].x < canvasCorners[0].x + margin)
            {
                slide = canvasCorners[0].x + margin - labelCorners[0].x;
            }
            else if (labelCorners[2].x > canvasCorners[2].x - margin)
            {
                slide = canvasCorners[2].x - margin - labelCorners[2].x;
            }
            // World-space offset, so the slide is in pixels at any canvas scale.
            label.position += new Vector3(slide, 0f, 0f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Hide();
        }

        // Covers destruction and scene unload while hovered (exits never fire).
        private void OnDisable()
        {
            Hide();
        }

        private void Hide()
        {
            if (label != null)
            {
                label.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds the label as a child of the element. Its root carries Canvas,
        /// Image and layout; the text is a child so the background hugs the
        /// text, and both leave raycasts alone so they never steal the pointer
        /// from the element.
        /// </summary>
        private void BuildLabel()
        {
            GameObject root = new GameObject("Tooltip", typeof(RectTransform));
            label = (RectTransform)root.transform;
            // Parented to the element, so it moves and is destroyed along with it.
            label.SetParent(transform, false);

            // Promoting the root to its own canvas floats the label above
            // overlapping controls.
            Canvas canvas = root.AddComponent<Canvas>();
            // overrideSorting lets this nested canvas draw at order 1000 whatever the parent
            // canvas order is.
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1000;

            Image background = root.AddComponent<Image>();
            background.color = new Color(0.1f, 0.1f, 0.1f, 0.92f);
            background.raycastTarget = false;

            HorizontalLayoutGroup layout = root.AddComponent<HorizontalLayoutGroup>();
            layout.padding = new RectOffset(
                Mathf.RoundToInt(padding.x), Mathf.RoundToInt(padding.x),
                Mathf.RoundToInt(padding.y), Mathf.RoundToInt(padding.y));
            // The text gets its preferred size without stretching, and the fitter then sizes the
            // root around it plus padding.
            layout.childControlWidth = layout.childControlHeight = true;
            layout.childForceExpandWidth = layout.childForceExpandHeight = false;

            ContentSizeFitter fitter = root.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            var textObject = new GameObject("Text", typeof(RectTransform));
            textObject.transform.SetParent(label, false);
            var text = textObject.AddComponent<TextMeshProUGUI>();
            // The message is copied at build time, so later changes to the field do not show.
            text.text = message;
            text.fontSize = fontSize;
            text.color = Color.white;
            // With wrapping off the tooltip stays on one line, and long messages widen it instead.
            text.enableWordWrapping = false;
            text.raycastTarget = false;

            // Hidden until OnPointerEnter activates it.
            label.gameObject.SetActive(false);
        }
    }
}
