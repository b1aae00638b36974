using UnityEngine;

namespace Boomtown
{
    public class KeepDuringLoad : MonoBehaviour
    {
        void Awake()
        {
            // Keeps this object alive through exactly one scene load, then destroys it once that
            // load is done.
            DontDestroyOnLoad(this);
        }

        void OnLevelWasLoaded(int level)
        {
            Destroy(gameObject);
        }
    }
}
