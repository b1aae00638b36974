// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (UnityEngine): plain UI render state.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public bool overrideSorting;
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    /// <summary>Holds the colour and alpha a Graphic is drawn with (nothing is drawn).</summary>
    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public bool cull;

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() { return m_Color.a; }
    }
}
