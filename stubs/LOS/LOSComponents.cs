// Stand-in for the LOS asset's LOSMask and LOSCuller (mask rendering, plain here), Assert and Extensions.
using UnityEngine;

namespace LOS
{
    public class LOSMask : MonoBehaviour { }

    public class LOSCuller : MonoBehaviour { }

    public static class Assert
    {
        /// <summary>Logs the message when the condition fails; returns the condition.</summary>
        public static bool Verify(bool condition, string message)
        {
            if (!condition) Debug.LogError(message);
            return condition;
        }
    }

    public static class Extensions { }
}
