/*
 * Targets the owner's worst threat and completes, or fails if there is none. OnComplete draws the
 * weapon if it is not already drawn. Precondition offers the move only when that threat is in line
 * of sight.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_TargetWorstThreat : Move {

        public static string Name = "target worst threat";

        public Move_TargetWorstThreat(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_TargetWorstThreat(owner);
        }
        
        public static bool Precondition(Character owner) {
            Character worstThreat = owner.AIController.Threat.GetWorstThreat();
            return Game.CharacterVisibility.HasLOS(owner, worstThreat);
        }

        public override void Think() {
            if (m_owner.AIController != null) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Finding Worst Threat");
                Character worstThreat = m_owner.AIController.Threat.GetWorstThreat();
                if (worstThreat != null) {
                    // Stops before targeting, so the owner holds position.
                    m_owner.AIController.StopMoving();
                    m_owner.AIController.SetTarget(worstThreat);
                    m_completed = true;
                } else {
                    m_failed = true;
                }
            }
        }

        public override void OnComplete() {
            base.OnComplete();
            if (!m_owner.IsWeaponDrawn) {
                m_owner.DrawWeapon();
            }
        }
    }
}
