using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
	/// <summary>
	/// Holds one Zone per ZoneType; Init must run before lookups or tile additions.
	/// </summary>
	public class ZoneManager
	{

		/// <summary>
		/// Dictionary of zones in scene
		/// </summary>
		private Dictionary<ZoneType, Zone> m_zones = new Dictionary<ZoneType, Zone>();

		/// <summary>
		/// Get a specified zone from zone manager
		/// </summary>
		/// <param name="type">The zone we want</param>
		/// <returns></returns>
		public Zone GetZone(ZoneType type)
		{
			// Throws KeyNotFoundException if Init has not run for this type.
			return m_zones[type];
		}

        /// <summary>
        /// Initializes all zones in map.
        /// It is THE WORLD MANAGER'S DUTY TO CALL THIS
        /// </summary>
        public void Init()
        {
            // Reinitialising replaces every zone and discards its tiles.
            foreach (ZoneType type in Enum.GetValues(typeof(ZoneType))) {
                m_zones[type] = new Zone(type);
            }
        }

        /// <summary>
        /// Adds tiles to the zone of the given type
        /// </summary>
        /// <param name="tiles">Tiles to be added.</param>
        public void AddZoneTiles(ZoneType type, List<Tile> tiles) {
			Zone zone;
            // Tiles for a type without a zone are silently dropped.
            if (m_zones.TryGetValue(type, out zone)) {
                zone.AddTiles(tiles);
            }
        }

		/// <summary>
		/// Returns first zone that has a tile at the given coordinate. If none, returns false.
		/// </summary>
		/// <param name="tilePos"> Position of tile</param>
		/// <param name="zone"> Reference to resultant zone pointer</param>
		/// <returns></returns>
		public bool GetZoneOnTile(Tile tilePos, out Zone zone) {
			zone = null;
			IEnumerable<KeyValuePair<ZoneType, Zone>> result = m_zones.Where(
				(KeyValuePair<ZoneType, Zone> currentZone) => currentZone.Value.HasTile(tilePos)
			);
			// Zones can overlap; the first match in dictionary enumeration order wins, which is
			// not guaranteed to follow the ZoneType order.
			if (result.Count() > 0) {
				zone = result.First().Value;
				return true;
			}

			return false;
		}

        /// <summary>
        /// Will automatically assign an item to a zone if it falls on that zone's tiles.
        /// The zone will have to be in the list
        /// </summary>
        /// <param name="item"></param>
        public void SortItemToZone(Item item) {
            Tile itemTilePosition = Tile.WorldToTile(item.GetWorldPosition());
            Zone zone;
            // Items off every zone keep their existing m_zone rather than having it cleared.
            if (GetZoneOnTile(itemTilePosition, out zone)) {
                item.m_zone = zone;
            }
        }
    }
}
