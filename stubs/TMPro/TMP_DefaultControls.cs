// Stand-in for TextMeshPro's TMP_DefaultControls (TMPro): builds a TMP Button or input field with the same child
// hierarchy, names, rects and wiring as the package's own.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public static class TMP_DefaultControls
    {
        public struct Resources
        {
            public Sprite standard;
            public Sprite inputField;
        }

        private static readonly Vector2 ThickSize = new Vector2(160f, 30f);
        private static readonly Color TextColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);

        private static GameObject Element(string name, Vector2 size)
        {
            var go = new GameObject(name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = size;
            return go;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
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
            var root = Element("Button", ThickSize);
            var textObject = Child("Text (TMP)", root);

            var image = root.AddComponent<Image>();
            image.sprite = resources.standard;
            image.type = Image.Type.Sliced;
            var button = root.AddComponent<Button>();
            button.targetGraphic = image;

            var text = textObject.AddComponent<TextMeshProUGUI>();
            text.text = "Button";
            text.fontSize = 24;
            text.color = TextColor;
            text.alignment = TextAlignmentOptions.Center;
            Stretch(textObject);
            return root;
        }

        // "InputField (TMP)" (Image, TMP_InputField) with "Text Area" holding "Placeholder" and "Text".
        public static GameObject CreateInputField(Resources resources)
        {
            var root = Element("InputField (TMP)", ThickSize);
            var textArea = Child("Text Area", root);
            var placeholderObject = Child("Placeholder", textArea);
            var textObject = Child("Text", textArea);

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
            text.color = TextColor;
            Stretch(textObject);

            var placeholder = placeholderObject.AddComponent<TextMeshProUGUI>();
            placeholder.text = "Enter text...";
            placeholder.fontSize = 14;
            placeholder.fontStyle = FontStyles.Italic;
            placeholder.enableWordWrapping = false;
            var faded = TextColor;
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
