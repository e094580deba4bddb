// Stand-in for TextMeshPro's TMP_Text (TMPro): the text graphic base with its text and style settings.
// Nothing is laid out; the preferred size is a plain estimate from the character count and font size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected Vector4 m_margin = Vector4.zero;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected TextWrappingModes m_TextWrappingMode = TextWrappingModes.Normal;
        [SerializeField] protected bool m_isRichText = true;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public TextWrappingModes textWrappingMode { get => m_TextWrappingMode; set => m_TextWrappingMode = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }

        // The older switch for textWrappingMode: on is Normal, off is NoWrap.
        public bool enableWordWrapping
        {
            get => m_TextWrappingMode == TextWrappingModes.Normal || m_TextWrappingMode == TextWrappingModes.PreserveWhitespace;
            set => m_TextWrappingMode = value ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
        }

        // Half the font size per character of the longest line, plus the side margins.
        public float preferredWidth
        {
            get
            {
                if (string.IsNullOrEmpty(m_text)) return 0f;
                int longest = 0;
                foreach (var line in m_text.Split('\n')) longest = Mathf.Max(longest, line.Length);
                return longest * m_fontSize * 0.5f + m_margin.x + m_margin.z;
            }
        }

        // 1.2 times the font size per line, plus the top and bottom margins.
        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_text)) return 0f;
                return m_text.Split('\n').Length * m_fontSize * 1.2f + m_margin.y + m_margin.w;
            }
        }

        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }
}
