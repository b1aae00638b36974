/*
 * Picks the nearest usable seat on the ground plane from every registered seat, measuring to each
 * seat's use position.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class SeatDatabase : Database<Seat>
    {
        /// <summary>
        /// The free seat whose use position is closest, within maxDistance; null when there is
        /// none.
        /// </summary>
        public static Seat FindClosestEmptySeat(Vector3 position, float maxDistance)
        {
            Seat closest = null;
            float closestSqrDistance = maxDistance * maxDistance;
            foreach (Seat seat in m_database.Values)
            {
                if (!seat.CanUse())
                {
                    continue;
                }
                Vector3 offset = seat.GetUsePosition() - position;
                // Height is dropped, so only the x and z distance counts.
                offset.y = 0f;
                float sqrDistance = offset.sqrMagnitude;
                // Because of <=, a seat exactly at maxDistance qualifies, and among equally close
                // seats the last one iterated wins.
                if (sqrDistance <= closestSqrDistance)
                {
                    closest = seat;
                    closestSqrDistance = sqrDistance;
                }
            }
            return closest;
        }
    }
}
