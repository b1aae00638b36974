/*
 * Walks the owner to the entrance of the nearest mine and, on completion, assigns that mine to the
 * owner's Mining component. Think picks the mine by Manhattan tile distance and starts the move.
 * Execute completes on reaching the entrance, and OnComplete hands the mine over.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FindMine : Move {

        public static string Name = "find mine";

        private Mine m_targetMine;

        public Move_FindMine(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FindMine(owner);
        }

        /// <summary>
        /// No guard, so every call re-picks the nearest mine and issues a fresh MoveTo.
        /// </summary>
        public override void Think() {

            List<Mine> mines = Game.Mines;

            float closestMineValue = int.MaxValue;
            Mine closestMine = null;
            // Strict less-than keeps the earlier mine on ties. From tile (0,0), entrances at (3,4)
            // and (5,0) give 7 and 5, so the second wins.
            foreach (Mine m in mines) {
                float distance = Tile.GetManhattanDistance(m_owner.GetCurrentTilePosition(), m.Entrance);
                if (distance < closestMineValue) {
                    closestMine = m;
                    closestMineValue = distance;
                }
            }

            // With no mines the target stays null and Execute never marks completion.
            if (closestMine != null) {
                m_targetMine = closestMine;
                m_owner.Controller.MoveTo(m_targetMine.Entrance.ToWorld());
            }
        }

        public override bool Execute() {

            if (!m_completed && 
                m_targetMine != null &&
                m_owner.IsAtPosition(m_targetMine.Entrance)
            ) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Arrived at mine");
                m_completed = true;
            }

            return base.Execute();
        }

        /// <summary>
        /// Skipped silently when the owner has no Mining component.
        /// </summary>
        public override void OnComplete() {
            Mining mining = m_owner.GetComponent<Mining>();
            if (mining != null) {
                mining.SetMine(m_targetMine);
            }
        }
    }
}
