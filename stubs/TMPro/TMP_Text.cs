// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI, TMP_TextInfo and FontStyles (TMPro): the
// text and its style as data; textInfo counts the characters shown (rich-text tags left out).
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16,
        SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
    }

    public class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tag = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; SetAllDirty(); } }
        public float fontSize = 36f;
        public FontStyles fontStyle = FontStyles.Normal;
        public int maxVisibleCharacters = 99999;
        public bool richText = true;
        public Vector4 margin;

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        /// <summary>The text as shown: without rich-text tags when richText is on.</summary>
        string ShownText { get { return richText ? s_Tag.Replace(m_text, "") : m_text; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                string shown = ShownText;
                return new TMP_TextInfo {
                    characterCount = shown.Length,
                    lineCount = shown.Length == 0 ? 0 : shown.Split('\n').Length
                };
            }
        }

        /// <summary>One line of height per line of text at the font size.</summary>
        public float preferredHeight { get { return textInfo.lineCount * fontSize; } }

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
