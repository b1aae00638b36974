using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;

namespace Boomtown
{
    /// <summary>
    /// Helper class used to attach tiles together for a particular game re zone
    /// </summary>
    public class Zone
	{
		/// <summary>
		/// Tiles may repeat since AddTiles does not check for duplicates; repeated tiles weigh more
		/// in TryGetRandomTile.
		/// </summary>
		private ZoneType m_type;
		private List<Tile> m_tiles = new List<Tile>();

		public Zone(ZoneType type)
		{
			m_type = type;
		}

        public ReadOnlyCollection<Tile> GetTiles() {
            return m_tiles.AsReadOnly();
        }

        /// <summary>
        /// Returns true if this zone has no tiles
        /// </summary>
        public bool IsEmpty()
		{
			return m_tiles.Count == 0;
		}

        /// <summary>
        /// Attempts to retreive a random tile inside the zone.
        /// Useful for finding random places (noise, bandit spawns, etc)
        /// </summary>
        /// <param name="tilePos">Reference to result</param>
        public bool TryGetRandomTile(out Tile tilePos) {
            tilePos = Tile.Invalid;
            if (m_tiles.Count > 0) {
                // Integer Random.Range excludes the upper bound, so the index stays within the
                // list.
                tilePos = m_tiles[Random.Range(0, m_tiles.Count)];
                return true;
            }
            return false;
        }

        public bool HasTile(Tile tilePos)
        {
            // Linear search over every tile on each call.
            return m_tiles.Contains(tilePos);
        }

        public void AddTiles(List<Tile> tiles) {
            m_tiles.AddRange(tiles);
        }

        public IEnumerable<ID<Item>> FindItems(Item.Type type)
        {
            // Compares by reference, so items stay linked only to this Zone instance and are lost
            // when Init rebuilds the zones.
            return Database<Item>.Find(item =>
                item.m_type == type &&
                item.m_zone == this);
        }
    }
}
