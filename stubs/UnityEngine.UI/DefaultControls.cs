// Stand-in for the engine's DefaultControls (UnityEngine.UI): builds a Button, Toggle or Slider with the same child
// hierarchy, names, rects and wiring as the engine's own.
namespace UnityEngine.UI
{
    /// <summary>
    /// Builds a Button, Toggle or Slider from plain GameObjects: Element makes the sized root,
    /// Child parents each part without keeping world position, and each Create method adds the
    /// components, links their targets and sets the rects. Unlike the engine's class, it offers
    /// only these three controls, and its Resources carries four sprites where the engine's also
    /// has inputField, dropdown and mask.
    /// </summary>
    public static class DefaultControls
    {
        public struct Resources
        {
            public Sprite standard;
            public Sprite background;
            public Sprite knob;
            public Sprite checkmark;
        }

        internal static readonly Vector2 ThickSize = new Vector2(160f, 30f);
        private static readonly Vector2 ThinSize = new Vector2(160f, 20f);
        internal static readonly Color TextColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);

        internal static GameObject Element(string name, Vector2 size)
        {
            var go = new GameObject(name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = size;
            return go;
        }

        internal static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static RectTransform Rect(GameObject go) => (RectTransform)go.transform;

        private static Image SlicedImage(GameObject go, Sprite sprite)
        {
            var image = go.AddComponent<Image>();
            image.sprite = sprite;
            image.type = Image.Type.Sliced;
            return image;
        }

        // "Button" (Image, Button) with a stretched child "Text".
        public static GameObject CreateButton(Resources resources)
        {
            var root = Element("Button", ThickSize);
            var text = Child("Text", root);

            var image = SlicedImage(root, resources.standard);
            // Unlike the engine's builder, no default colour transitions are set on the button.
            var button = root.AddComponent<Button>();
            button.targetGraphic = image;

            var label = text.AddComponent<Text>();
            label.text = "Button";
            label.alignment = TextAnchor.MiddleCenter;
            label.color = TextColor;
            var rt = Rect(text);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return root;
        }

        // "Toggle" (Toggle) with "Background" (Image) holding "Checkmark" (Image), and "Label" (Text); on at first.
        public static GameObject CreateToggle(Resources resources)
        {
            var root = Element("Toggle", ThinSize);
            var background = Child("Background", root);
            var checkmark = Child("Checkmark", background);
            var label = Child("Label", root);

            var toggle = root.AddComponent<Toggle>();
            toggle.isOn = true;

            var bgImage = SlicedImage(background, resources.standard);
            var checkImage = checkmark.AddComponent<Image>();
            checkImage.sprite = resources.checkmark;

            var text = label.AddComponent<Text>();
            text.text = "Toggle";
            text.color = TextColor;

            toggle.graphic = checkImage;
            toggle.targetGraphic = bgImage;

            var bgRect = Rect(background);
            bgRect.anchorMin = new Vector2(0f, 1f);
            bgRect.anchorMax = new Vector2(0f, 1f);
            bgRect.anchoredPosition = new Vector2(10f, -10f);
            bgRect.sizeDelta = new Vector2(20f, 20f);

            var checkRect = Rect(checkmark);
            checkRect.anchorMin = new Vector2(0.5f, 0.5f);
            checkRect.anchorMax = new Vector2(0.5f, 0.5f);
            checkRect.anchoredPosition = Vector2.zero;
            checkRect.sizeDelta = new Vector2(20f, 20f);

            var labelRect = Rect(label);
            labelRect.anchorMin = Vector2.zero;
            labelRect.anchorMax = Vector2.one;
            labelRect.offsetMin = new Vector2(23f, 1f);
            labelRect.offsetMax = new Vector2(-5f, -2f);
            return root;
        }

        // "Slider" with "Background", "Fill Area"/"Fill" and "Handle Slide Area"/"Handle"; left to right.
        public static GameObject CreateSlider(Resources resources)
        {
            var root = Element("Slider", ThinSize);
            var background = Child("Background", root);
            var fillArea = Child("Fill Area", root);
            var fill = Child("Fill", fillArea);
            var handleArea = Child("Handle Slide Area", root);
            var handle = Child("Handle", handleArea);

            SlicedImage(background, resources.background);
            var bgRect = Rect(background);
            bgRect.anchorMin = new Vector2(0f, 0.25f);
            bgRect.anchorMax = new Vector2(1f, 0.75f);
            bgRect.sizeDelta = Vector2.zero;

            var fillAreaRect = Rect(fillArea);
            fillAreaRect.anchorMin = new Vector2(0f, 0.25f);
            fillAreaRect.anchorMax = new Vector2(1f, 0.75f);
            fillAreaRect.anchoredPosition = new Vector2(-5f, 0f);
            fillAreaRect.sizeDelta = new Vector2(-20f, 0f);

            SlicedImage(fill, resources.standard);
            Rect(fill).sizeDelta = new Vector2(10f, 0f);

            var handleAreaRect = Rect(handleArea);
            handleAreaRect.sizeDelta = new Vector2(-20f, 0f);
            handleAreaRect.anchorMin = Vector2.zero;
            handleAreaRect.anchorMax = Vector2.one;

            var handleImage = handle.AddComponent<Image>();
            handleImage.sprite = resources.knob;
            Rect(handle).sizeDelta = new Vector2(20f, 0f);

            var slider = root.AddComponent<Slider>();
            slider.fillRect = Rect(fill);
            slider.handleRect = Rect(handle);
            slider.targetGraphic = handleImage;
            slider.direction = Slider.Direction.LeftToRight;
            return root;
        }
    }
}
