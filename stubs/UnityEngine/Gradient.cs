// Stand-in for Unity's Gradient and GradientMode (UnityEngine): a plain holder of the blend mode.
namespace UnityEngine
{
    public enum GradientMode { Blend, Fixed }

    [System.Serializable]
    public class Gradient
    {
        public GradientMode mode;
    }
}
