/*
 * Collects every registered door whose position lies within 2 units of a point, measured on the
 * x/z plane only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public sealed class DoorDatabase : Database<Door>
    {
        /// <summary>
        /// Doors within this distance on the ground plane count as nearby.
        /// </summary>
        private const float NearbyDistance = 2f;

        public static List<Door> FindDoorNearby(Vector3 position)
        {
            List<Door> doors = new List<Door>();
            foreach (Door door in m_database.Values)
            {
                Vector3 offset = door.transform.position - position;
                offset.y = 0f;
                // Comparing squared lengths against 2 × 2 = 4 avoids taking a square root.
                if (offset.sqrMagnitude <= NearbyDistance * NearbyDistance)
                {
                    doors.Add(door);
                }
            }
            return doors;
        }
    }
}
