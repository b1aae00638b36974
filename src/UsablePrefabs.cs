/*
 * Asset holding the windpump prefab that UsableManager instantiates.
 */
using UnityEngine;

namespace Boomtown
{
    [System.Serializable]
    public class UsablePrefabs : ScriptableObject
    {
        public Windpump m_windPump;
    }
}
