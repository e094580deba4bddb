// Stand-in for TextMeshPro's TMP_DefaultControls (TMPro): builds a TMP Button or input field with the same child
// hierarchy, names, rects and wiring as the package's own.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public static class TMP_DefaultControls
    {
        /// <summary>
        /// The package's Resources also carries sprites for the background, knob, checkmark,
        /// dropdown and mask; this stub holds only the two that its builders use.
        /// </summary>
        public struct Resources
        {
            public Sprite standard;
            public Sprite inputField;
        }

        private static RectTransform Stretch(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return rt;
        }

        // "Button" (Image, Button) with a stretched child "Text (TMP)".
        public static GameObject CreateButton(Resources resources)
        {
            var root = DefaultControls.Element("Button", DefaultControls.ThickSize);
            var textObject = DefaultControls.Child("Text (TMP)", root);

            var image = root.AddComponent<Image>();
            image.sprite = resources.standard;
            image.type = Image.Type.Sliced;
            var button = root.AddComponent<Button>();
            button.targetGraphic = image;

            var text = textObject.AddComponent<TextMeshProUGUI>();
            text.text = "Button";
            text.fontSize = 24;
            text.color = DefaultControls.TextColor;
            text.alignment = TextAlignmentOptions.Center;
            Stretch(textObject);
            return root;
        }

        // "InputField (TMP)" (Image, TMP_InputField) with "Text Area" holding "Placeholder" and "Text".
        public static GameObject CreateInputField(Resources resources)
        {
            var root = DefaultControls.Element("InputField (TMP)", DefaultControls.ThickSize);
            // The package also adds a RectMask2D to Text Area to clip the text to it; this stub
            // adds no mask.
            var textArea = DefaultControls.Child("Text Area", root);
            var placeholderObject = DefaultControls.Child("Placeholder", textArea);
            var textObject = DefaultControls.Child("Text", textArea);

            var image = root.AddComponent<Image>();
            image.sprite = resources.inputField;
            image.type = Image.Type.Sliced;
            var field = root.AddComponent<TMP_InputField>();
            field.targetGraphic = image;

            var areaRect = Stretch(textArea);
            areaRect.offsetMin = new Vector2(10f, 6f);
            areaRect.offsetMax = new Vector2(-10f, -7f);

            var text = textObject.AddComponent<TextMeshProUGUI>();
            text.text = "";
            text.fontSize = 14;
            text.enableWordWrapping = false;
            text.color = DefaultControls.TextColor;
            Stretch(textObject);

            var placeholder = placeholderObject.AddComponent<TextMeshProUGUI>();
            placeholder.text = "Enter text...";
            placeholder.fontSize = 14;
            placeholder.fontStyle = FontStyles.Italic;
            placeholder.enableWordWrapping = false;
            var faded = DefaultControls.TextColor;
            faded.a *= 0.5f;
            placeholder.color = faded;
            Stretch(placeholderObject);

            field.textViewport = areaRect;
            field.textComponent = text;
            field.placeholder = placeholder;
            return root;
        }
    }
}
