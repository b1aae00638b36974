// Stand-in for Unity's TextMesh (UnityEngine): 3D text holding its text and colour; nothing drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
