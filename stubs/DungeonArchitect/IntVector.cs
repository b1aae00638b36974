// Stand-in for Dungeon Architect's IntVector and Rectangle (grid coordinates) and MathUtils (grid to world).
using System;
using UnityEngine;

namespace DungeonArchitect
{
    [Serializable]
    public struct IntVector
    {
        public int x, y, z;

        public IntVector(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public static IntVector operator +(IntVector a, IntVector b) { return new IntVector(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static IntVector operator -(IntVector a, IntVector b) { return new IntVector(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static IntVector operator *(IntVector a, int s) { return new IntVector(a.x * s, a.y * s, a.z * s); }
        public static IntVector operator /(IntVector a, int s) { return new IntVector(a.x / s, a.y / s, a.z / s); }
        public static bool operator ==(IntVector a, IntVector b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(IntVector a, IntVector b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is IntVector && this == (IntVector)obj; }
        public override int GetHashCode() { return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    /// <summary>A grid area on the x/z plane: Location is its corner, Size its extent.</summary>
    [Serializable]
    public struct Rectangle
    {
        public IntVector Location;
        public IntVector Size;

        public Rectangle(IntVector location, IntVector size) { Location = location; Size = size; }

        public IntVector Center { get { return Location + Size / 2; } }
    }
}

namespace DungeonArchitect.Utils
{
    public static class MathUtils
    {
        public static Vector3 ToVector3(IntVector v) { return new Vector3(v.x, v.y, v.z); }

        /// <summary>Grid coordinates times the cell size.</summary>
        public static Vector3 GridToWorld(Vector3 gridCellSize, IntVector v)
        {
            return new Vector3(v.x * gridCellSize.x, v.y * gridCellSize.y, v.z * gridCellSize.z);
        }
    }
}
