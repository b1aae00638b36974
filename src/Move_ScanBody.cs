/*
 * Walks the owner to the most recently seen dead body and scans there. Think does this once,
 * clears the body record, and fails if no body is recorded. The ScanBody callback completes the
 * move.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_ScanBody : Move {

        public static string Name = "scan body";

        private Vector3 m_latestBodyPosition;
        private bool m_set;

        public Move_ScanBody(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_ScanBody(owner);
        }

        public override void Think() {

            if (!m_set && m_owner.AIController != null) {
                Character latestDeadBody = m_owner.AIController.Threat.GetLatestSeenBody();
                if (latestDeadBody == null) {
                    m_failed = true;
                    return;
                }

                m_latestBodyPosition = latestDeadBody.GetPosition();
                // Stops within 1 unit of the body and then calls ScanBody.
                m_owner.AIController.MoveTo(m_latestBodyPosition, ScanBody, stopDistance: 1f);
                // Cleared after its position is copied, so the record is consumed by this move.
                m_owner.AIController.Threat.ClearLatestSeenBody();
                m_set = true;
            }
        }

        private void ScanBody() {
            m_owner.AIController.Scan(12, period: 3);
            m_completed = true;
        }
    }
}
