/*
 * Holds a season and a list of FarmTiles, one per cell of the width-by-height rectangle starting
 * at (x, y). GetRandom wraps that list in a new CircularIterator on each call.
 */
using System.Collections.Generic;
using DungeonArchitect.Builders.Grid;
using DungeonArchitect.Utils;

namespace Boomtown
{
    /// <summary>
    /// Maintains Farm Data and Seasons
    /// </summary>
    public class Farm
    {
        public enum Season
        {
            Planting,
            Growing,
            Harvest
        }

        private Season m_season;
        private List<FarmTile> m_tiles = new List<FarmTile>();

        public Farm(Season startingSeason, int x, int y, int width, int height)
        {
            m_season = startingSeason;
            // Columns are the outer loop: x=2, y=5, width=2, height=2 gives (2,5), (2,6), (3,5),
            // (3,6). A width or height of zero or less gives no tiles.
            for (int i = x; i < x + width; ++i)
            {
                for (int j = y; j < y + height; ++j)
                {
                    m_tiles.Add(new FarmTile(i, j));
                }
            }
        }

        public CircularIterator<FarmTile> GetRandom()
        {
            return new CircularIterator<FarmTile>(m_tiles);
        }
    }
}
