/*
 * Makes an AI owner stop and raise its hands for at least 5 timer units. Execute keeps it
 * surrendered while any threat exists, targeting the worst one and fleeing if it fires. Once no
 * threat remains and the minimum time has passed, the owner lowers its hands and the move
 * completes.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_Surrender : Move {

        public static string Name = "surrender";

        private bool m_minimumSurrenderTimeMet;
        private bool m_droppedMoney;

        public Move_Surrender(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_Surrender(owner);
        }

        public override void Think() {
            // Owners without an AIController are left unchanged.
            if (m_owner.Controller != null && m_owner.Controller is AIController) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Surrendering");
                m_owner.StopMoving();
                m_owner.RaiseHands();
                m_owner.AIController.Surrendered = true;
                // The flag only enables completion; it does not end the surrender by itself.
                Game.Time.SetTimer(5, delegate {
                    m_minimumSurrenderTimeMet = true;
                });
            }
        }
        
        public override bool Execute() {

            if (!m_completed) {

                if (m_owner.AIController.Threat.HasThreat()) {
                    Character threat = m_owner.AIController.Threat.GetWorstThreat();
                    m_owner.SetTarget(threat);
                    // Fleeing does not lower the hands or clear Surrendered.
                    if (threat.IsFiring) {
                        m_owner.Flee(threat.GetPosition());
                    }
                } else {
                    if (m_minimumSurrenderTimeMet) {
                        m_owner.LowerHands();
                        m_owner.AIController.Surrendered = false;
                        m_completed = true;
                    }
                }
            }

            return base.Execute();
        }
    }
}
