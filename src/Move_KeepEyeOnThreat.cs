/*
 * Targets the owner's worst threat and completes. With no threat neither flag is set, so the move
 * stays open.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_KeepEyeOnThreat : Move {

        public static string Name = "keep eye on threat";

        public Move_KeepEyeOnThreat(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_KeepEyeOnThreat(owner);
        }

        public override void Think() {
            if (m_owner.AIController != null) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Eyeing Threat");

                Character worstThreat = m_owner.AIController.Threat.GetWorstThreat();
                if (worstThreat != null) {
                    m_owner.AIController.SetTarget(worstThreat);
                    m_completed = true;
                }
            }
        }
    }
}
