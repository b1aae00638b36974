// Stand-in for Dungeon Architect's grid model (GridDungeonModel, Cell, CellType): holds the cells given to it.
using System;
using System.Collections.Generic;

namespace DungeonArchitect.Builders.Grid
{
    public enum CellType { Unknown, Room, Corridor, CorridorPadding }

    [Serializable]
    public class Cell
    {
        public int Id;
        public CellType CellType;
        public Rectangle Bounds;
        public IntVector Center { get { return Bounds.Center; } }
    }

    public class GridDungeonModel : DungeonModel
    {
        public List<Cell> Cells = new List<Cell>();

        /// <summary>Adds a cell covering size grid units from location; its Id is its list position.</summary>
        public Cell AddCell(CellType type, IntVector location, IntVector size)
        {
            var cell = new Cell { Id = Cells.Count, CellType = type, Bounds = new Rectangle(location, size) };
            Cells.Add(cell);
            return cell;
        }

        public Cell GetCell(int id) { return Cells.Find(cell => cell.Id == id); }
    }
}
