/*
 * Collects the room cells of a grid dungeon once in Init, then answers nearest-room queries by
 * comparing squared distances. Squared distances skip the square root but still pick the same
 * closest cell.
 */
using System.Collections.Generic;
using DungeonArchitect;
using DungeonArchitect.Builders.Grid;
using DungeonArchitect.Utils;
using UnityEngine;

namespace Boomtown
{
    public class AreaManager
    {
        private List<Cell> m_buildings = new List<Cell>();

        private GridDungeonModel m_dungeon;

        public AreaManager()
        {

        }

        /// <summary>
        /// Only a GridDungeonModel is handled; any other model leaves the list empty. Cells are
        /// appended without clearing the list, so a second Init call adds them again.
        /// </summary>
        public void Init(Dungeon dungeon)
        {
            var model = dungeon.ActiveModel as GridDungeonModel;

            if (model != null)
            {
                m_dungeon = model;

                var cells = model.Cells.FindAll(cell => cell.CellType == CellType.Room);

                // Get all the cells that have a room in it
                foreach (var cell in cells)
                {
                    m_buildings.Add(cell);
                }
            }
        }

        /// <summary>
        /// Returns Vector3.zero when no rooms were found. The comparison is strict, so of two
        /// equally close rooms the first one listed wins.
        /// </summary>
        public Vector3 GetClosestBuilding(Vector3 position)
        {
            var closestBuildingPos = Vector3.zero;

            var shortestSqrDistance = float.MaxValue;

            foreach (var building in m_buildings)
            {
                var buildingPos = MathUtils.GridToWorld(Vector3.one, building.Center);

                var sqrDistance =(position - buildingPos).sqrMagnitude;

                if (sqrDistance < shortestSqrDistance)
                {
                    closestBuildingPos = buildingPos;

                    shortestSqrDistance = sqrDistance;
                }
            }

            return closestBuildingPos;
        }
    }
}
