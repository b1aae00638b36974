/*
 * Mines coal one unit at a time from exposed tiles of the mine assigned to the owner's Mining
 * component. Think keeps the current tile while it still has value and otherwise picks a random
 * exposed tile and walks to it. Execute first waits until the owner is within interact range, then
 * builds up mining time and turns each full second into one coal item in the inventory. It
 * completes when the inventory has no space left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
    public sealed class Move_MineCoal : Move {

        public static string Name = "mine coal";

        private CoalTile m_targetTile;
        private const float m_mineDurationSec = 1f;
        /// <summary>
        /// Seconds built up toward the next unit. It is not reset when a new tile is chosen.
        /// </summary>
        private float m_currentMineProgress;
        /// <summary>
        /// Reset on each new tile so range is checked again after walking.
        /// </summary>
        private bool m_inRange;

        public Move_MineCoal(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_MineCoal(owner);
        }

        public override void Think() {

            // If we're still mining our target tile, then no new targets
            if (m_targetTile != null && m_targetTile.m_value > 0) {
                return;
            }

            // Set new target tile
            Mining mining = m_owner.GetComponent<Mining>();
            if (mining != null && mining.Mine != null) {
                
                List<CoalTile> tiles = mining.Mine.GetExposed();
                if (tiles.Count > 0) {
                    // Unity's integer Random.Range excludes the upper bound, so any index is
                    // valid.
                    m_targetTile = tiles[Random.Range(0, tiles.Count)];
                    if (m_targetTile != null) {
                        m_owner.Controller.MoveTo(m_targetTile.m_position.ToWorld());
                        m_inRange = false;
                        Game.Log(Game.DebugCategory.AI, m_owner, "Found target coal tile");
                    }
                }
            }
        }

        public override bool Execute() {
            
            if (!m_completed) {

                Mining mining = m_owner.GetComponent<Mining>();
                if (mining == null || mining.Mine == null) {
                    // Without a mine, Execute returns false and does not call the base.
                    return false;
                }

                if (m_targetTile != null) {

                    // While in range, mine the tile 
                    if (m_inRange) {

                        if (m_targetTile.m_value > 0) {

                            // Continue to mine value
                            int availableCapacity = m_owner.GetInventoryAvailableCapacity();
                            if (availableCapacity > 0) {
                                // If each call adds 0.4, the third call reaches 1.2, passes 1 and
                                // yields a unit.
                                m_currentMineProgress += Time.deltaTime;
                                if (m_currentMineProgress > m_mineDurationSec) {

                                    // The unit is wrapped as a new ResourceItem and taken by its
                                    // ID. Progress resets even if the take fails.
                                    int yieldAmount = mining.Mine.RemoveCoal(m_targetTile, 1);
                                    ResourceItem coalItem = new ResourceItem(Item.Type.Coal, yieldAmount);
                                    bool success = m_owner.TakeItem(coalItem.GetID());
                                    if (!success) {
                                        Game.Log(Game.DebugCategory.AI, m_owner, "Failed to take coal");
                                    }
                                    m_currentMineProgress = 0f;
                                    Game.Log(Game.DebugCategory.AI, m_owner, "Mined coal");
                                }
                            }
                        }

                        // Checked on every in-range call, so a full inventory completes even while
                        // the tile is empty.
                        if (m_owner.GetInventoryAvailableCapacity() <= 0) {
                            m_completed = true;
                        }

                    } else {
                        // Confirm we're in range
                        if (m_owner.IsWithinInteractRange(m_targetTile.m_position)) {
                            m_inRange = true;
                            Game.Log(Game.DebugCategory.AI, m_owner, "In range of coal");
                        }
                    }
                }
            }

            return base.Execute();
        }
    }
}
