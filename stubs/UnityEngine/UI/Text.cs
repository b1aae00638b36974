// Stand-in for Unity's legacy UI Text (UnityEngine.UI) and FontStyle (UnityEngine): the string
// and its style, not drawn.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetAllDirty(); } }
        public int fontSize = 14;
        public FontStyle fontStyle = FontStyle.Normal;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
    }
}
