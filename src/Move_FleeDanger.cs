/*
 * Makes the owner flee from the calculated shot position until it is more than 10 units away.
 * Think captures the danger point once, clears the target and starts fleeing. Execute clears the
 * target again on each call and ends the flight when the owner has moved far enough.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FleeDanger : Move {

        public static string Name = "flee danger";

        private Vector3 m_dangerPosition;
        private bool m_foundTarget;

        /// <summary>
        /// Squared, so it can be compared with sqrMagnitude without a square root: 10 units becomes
        /// 100.
        /// </summary>
        private const float InvalidateTargetSqrDistance = 10f * 10f;

        public Move_FleeDanger(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FleeDanger(owner);
        }

        public override void Think() {
            if (m_owner.AIController != null && !m_foundTarget) {

                Game.Log(Game.DebugCategory.AI, m_owner, "Fleeing");

                m_dangerPosition = m_owner.AIController.Threat.GetCalculatedShotPosition();

                m_foundTarget = true;
                m_owner.AIController.SetTarget(null);

                m_owner.Flee(m_dangerPosition);

                m_owner.AIController.Fleeing = true;
            }
        }

        public override bool Execute() {

            if (!m_completed) {
                m_owner.AIController.SetTarget(null);
                // An offset of (6,8) gives exactly 100 and does not pass; (8,8) gives 128 and
                // completes.
                if ((m_owner.GetPosition() - m_dangerPosition).sqrMagnitude > InvalidateTargetSqrDistance) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Fled successfully");
                    m_owner.AIController.Fleeing = false;
                    m_completed = true;
                    m_owner.EndFlee();
                }
            }

            return base.Execute();
        }
    }
}
