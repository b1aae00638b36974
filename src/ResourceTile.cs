namespace Boomtown
{
    /// <summary>
    /// A tile holding an amount of some resource, such as a mine's coal.
    /// </summary>
    public class ResourceTile
    {
        public int m_value;
        public Tile m_position;
    }
}
