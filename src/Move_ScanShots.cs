/*
 * Sends the owner toward the calculated position of heard shots and looks there while the view is
 * clear. Think fails if no shots were heard and otherwise starts the move. The Arrive callback
 * scans and completes.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_ScanShots : Move {

        public static string Name = "scan shots";

        private Vector3 m_averagedShotPosition;

        public Move_ScanShots(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_ScanShots(owner);
        }

        /// <summary>
        /// No guard, so each call recomputes the shot position and issues a fresh MoveTo.
        /// </summary>
        public override void Think() {
            if (m_owner.AIController != null) {
                if (!m_owner.AIController.Threat.HasHeardShots()) {
                    m_failed = true;
                    return;
                }

                m_averagedShotPosition = m_owner.AIController.Threat.GetCalculatedShotPosition();
                m_owner.AIController.MoveTo(m_averagedShotPosition, Arrive, stopDistance: 2f);
            }
        }

        public override bool Execute() {

            Vector3 closestSearchPosition = m_averagedShotPosition - m_owner.GetPosition();
            Ray ray = new Ray(m_owner.GetPosition(), closestSearchPosition);
            // The ray is cast only as far as the shot point, against the obstacle layer bit (layer
            // 8 would give mask 256). The view is turned only when nothing blocks it.
            if (!Physics.Raycast(ray, closestSearchPosition.magnitude, 1 << Game.ObstacleLayer)) {
                m_owner.SetViewTarget(m_averagedShotPosition);
            }

            return base.Execute();
        }

        private void Arrive() {
            m_owner.AIController.Scan(12, period: 3);
            m_completed = true;
        }
    }
}
