using System.Collections.Generic;
using DungeonArchitect.Utils;

namespace Boomtown
{
    public class CoalTile : ResourceTile
    {
        /// <summary>
        /// Tiles at Manhattan distance 1, which are the four edge-adjacent tiles. Diagonal tiles
        /// are not neighbors.
        /// </summary>
        public List<CoalTile> m_neighbors = new List<CoalTile>();
    }

    public class Mine
    {
        private const int CoalTileValue = 1000;

        private List<CoalTile> m_coalTiles = new List<CoalTile>();
        private List<CoalTile> m_exposedTiles = new List<CoalTile>();

        public Tile Entrance { get; private set; }

        /// <summary>
        /// Every tile starts exposed and holds CoalTileValue coal.
        /// </summary>
        public Mine(Tile entrancePos, List<Tile> tiles)
        {
            Entrance = entrancePos;
            
            // Initialize our list
            foreach(var tile in tiles)
            {
                CoalTile newTile = new CoalTile();
                newTile.m_value = CoalTileValue;
                newTile.m_position = tile;

                m_coalTiles.Add(newTile);
                m_exposedTiles.Add(newTile);
            }

            // Give our tiles knowledge of their neighbors
            foreach(var coalTile in m_coalTiles)
            {
                coalTile.m_neighbors.AddRange(m_coalTiles.FindAll(tile => Tile.GetManhattanDistance(tile.m_position, coalTile.m_position) == 1));
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so RemoveCoal changes what callers hold.
        /// </summary>
        public List<CoalTile> GetExposed()
        {
            return m_exposedTiles;
        }

        public int RemoveCoal(CoalTile tile, int value)
        {
            // Only remove as much coal as exists from that tile
            int removedValue = System.Math.Min(tile.m_value, value);
            tile.m_value -= removedValue;

            // If there is no more coal, remove the vein
            if(tile.m_value <= 0)
            {
                m_coalTiles.Remove(tile);
                m_exposedTiles.Remove(tile);
                // Mining a tile out exposes those of its neighbors that still hold coal and are
                // not exposed yet.
                m_exposedTiles.AddRange(tile.m_neighbors.FindAll(neighbor => m_coalTiles.Contains(neighbor) && !m_exposedTiles.Contains(neighbor)));
            }
            
            return removedValue;
        }
    }
}
