// Stand-in for Unity's QualitySettings (UnityEngine): the settings the options screen reads and writes.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static bool softParticles { get; set; } = true;
    }
}
