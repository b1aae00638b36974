using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// A square of the ground grid. The ground is the world's x-z plane (y only holds the sprite
    /// depth), and one tile is one world unit: AreaManager turns DungeonArchitect grid cells into
    /// world positions with a cell size of one, so tile (x, z) sits at world (x, 0, z). World
    /// positions round to the nearest tile, so a tile's own world position maps back to it.
    /// </summary>
    public struct Tile
    {
        public int x;
        public int z;

        /// <summary>
        /// No tile; far outside any map, so it never equals a real one.
        /// </summary>
        public static readonly Tile Invalid = new Tile(int.MinValue, int.MinValue);

        public Tile(int x, int z)
        {
            this.x = x;
            this.z = z;
        }

        public Vector3 ToWorld()
        {
            return TileToWorld(this);
        }

        public static Tile WorldToTile(Vector3 position)
        {
            return new Tile(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
        }

        public static Vector3 TileToWorld(Tile tile)
        {
            return new Vector3(tile.x, 0f, tile.z);
        }

        public static int GetManhattanDistance(Tile a, Tile b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.z - b.z);
        }

        /// <summary>
        /// Lays a screen direction on the ground: its y becomes z.
        /// </summary>
        public static Vector3 XYtoXZ(Vector2 direction)
        {
            return new Vector3(direction.x, 0f, direction.y);
        }

        public static bool operator ==(Tile a, Tile b)
        {
            return a.x == b.x && a.z == b.z;
        }

        public static bool operator !=(Tile a, Tile b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Tile && this == (Tile)obj;
        }

        public override int GetHashCode()
        {
            return (x * 397) ^ z;
        }
    }
}
