/*
 * Instantiates windpumps from the prefab asset given to Init, which must come first, and keeps
 * them in a list. GetClosestWindpump scans that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public class UsableManager
    {
        private UsablePrefabs m_usablePrefabs;
        private List<Windpump> m_windpumps = new List<Windpump>();

        public void Init(UsablePrefabs prefabs)
        {
            m_usablePrefabs = prefabs;
        }

        public void CreateWindpump(Vector3 position)
        {
            Windpump windpump = GameObject.Instantiate<Windpump>(m_usablePrefabs.m_windPump);
            windpump.transform.position = position;
            m_windpumps.Add(windpump);
        }

        public Windpump GetClosestWindpump(Vector3 position)
        {
            Windpump closest = null;
            // Starts at float.MaxValue, so any windpump wins the first comparison; an empty list
            // returns null, and ties keep the earlier one.
            float sqrDistance = float.MaxValue;

            foreach (Windpump windpump in m_windpumps)
            {
                float distance = (position - windpump.transform.position).sqrMagnitude;

                if (distance < sqrDistance)
                {
                    closest = windpump;
                    sqrDistance = distance;
                }
            }

            return closest;
        }

        public List<Windpump> GetAllWindpumps()
        {
            // Returns the manager's own list, not a copy.
            return m_windpumps;
        }
    }
}
