using UnityEngine;

namespace Boomtown
{
    public class KeepDuringLoad : MonoBehaviour
    {
        void Awake()
        {
            // Keeps this component alive through exactly one scene load, then destroys it on the
            // next.
            DontDestroyOnLoad(this);
        }

        void OnLevelWasLoaded(int level)
        {
            Destroy(this);
        }
    }
}
