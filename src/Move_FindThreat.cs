/*
 * Finds the owner's worst threat. Think targets it at once if it is in line of sight, walks to its
 * remembered last location if not, and completes without moving if it is neither seen nor
 * remembered. It fails for a blind owner or when there is no threat. Once the walk starts, later
 * Think calls do nothing, and completion comes from the Arrived callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FindThreat : Move {

        public static string Name = "find threat";

        private bool m_started;

        public Move_FindThreat(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FindThreat(owner);
        }

        public override void Think() {

            if (m_owner.AIController != null && !m_started) {

                Character worstThreat = m_owner.AIController.Threat.GetWorstThreat();
                if (m_owner.IsBlind || worstThreat == null) {
                    m_failed = true;
                    return;
                }
                
                // If there is a valid worstThreat in LOS, then we're done
                if (Game.CharacterVisibility.HasLOS(m_owner, worstThreat)) {
                    m_owner.SetTarget(worstThreat);
                    m_completed = true;
                    return;
                }

                Dictionary<Character, ThreatInfo> memory = m_owner.AIController.Threat.GetMemory();
                if (memory.ContainsKey(worstThreat)) {
                    // The move stops within 3 units of the remembered spot and then calls Arrived.
                    m_owner.Controller.MoveTo(memory[worstThreat].LastKnownLocation, Arrived, stopDistance: 3f);
                    // Set only here, so the other branches do not block later Think calls; they
                    // already set a completion or failure flag.
                    m_started = true;
                } else {
                    // If the worstThreat wasn't in line of sight and wasn't remembered, abort the move
                    m_completed = true;
                }
            }
        }

        /// <summary>
        /// Scans on arrival, then completes.
        /// </summary>
        private void Arrived() {
            Game.Log(Game.DebugCategory.AI, m_owner, "Arrived at target");
            m_owner.AIController.Scan(12, period: 3);
            m_completed = true;
        }
    }
}
