// Stand-in for DigitalRuby's RainMaker RainScript: the rain effect that follows a camera (plain component).
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public class RainScript : MonoBehaviour
    {
        public Camera Camera;
        public float RainIntensity;
    }
}
