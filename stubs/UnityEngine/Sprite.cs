// Stand-in for Unity's Sprite (UnityEngine): a named image asset with its texture and rectangle; no pixels.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }
}
