/*
 * One farm cell: its grid position, set from the constructor's x and z, and a watered flag that
 * starts false.
 */
using DungeonArchitect.Utils;

namespace Boomtown
{
    /// <summary>
    /// Member for Farm
    /// </summary>
    public class FarmTile
    {
        public readonly Tile m_position;
        public bool m_watered;

        // Methods
        public FarmTile(int x, int z)
        {
            m_position.x = x;
            m_position.z = z;
            m_watered = false;
        }
    }
}
