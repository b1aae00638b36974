/*
 * Finds the registered item whose claimed tile equals the given tile, or returns null.
 */
using System.Linq;

namespace Boomtown
{
    public sealed class ItemDatabase : Database<Item>
    {
        public static Item FindItemOnTile(Tile tilePos)
        {
            if (m_database.Count > 0)
            {
                var items = m_database.Where(kvp => kvp.Value.GetTilePosition() == tilePos);
                if (items.Count() > 0)
                {
                    // If several items match, which one comes first depends on the database's
                    // enumeration order.
                    return items.First().Value;
                }
            }
            return null;
        }
    }
}
