using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
    /// <summary>
    /// Cycles through the controller's patrol stops, pausing and scanning at each before moving on.
    /// </summary>
    public sealed class Move_Patrol : Move {

        public static string Name = "patrol";

        private CircularIterator<Vector3> m_destination;
        private bool m_stopped;

        private float m_stopSeconds = 5f;

        public Move_Patrol(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_Patrol(owner);
        }

        public static bool Precondition(Character owner) {
            return owner.AIController.GetPatrolStops().Count > 0;
        }

        public override void Think() {

            // Make sure we have valid stops
            if (!(m_owner.Controller is AIController)) {
                return;
            }

            AIController controller = m_owner.Controller as AIController;
            if (m_destination == null) {
                List<Vector3> stops = controller.GetPatrolStops();
                if (stops.Count > 0) {
                    // Linear patrols start at the first stop; otherwise the iterator's default
                    // start is used.
                    m_destination = m_owner.AIController.PatrolsLinearly ? new CircularIterator<Vector3>(stops, index: 0) : new CircularIterator<Vector3>(stops);
                    m_owner.ClearView();
                    m_owner.AIController.MoveTo(m_destination.Get());
                }
            }

            if (m_destination == null) {
                m_failed = true;
                return;
            }

            // If it is marked as stopped, immediately try to clear view target
            // We do this here in case they get bumped loose
            if (m_stopped) {
                // Stopping is repeated each Think while paused so a character that gets pushed
                // does not walk off.
                m_owner.AIController.StopMoving();
            }
        }

        public override bool Execute() {
            if (!m_completed && m_destination != null) {

                // If we're stopped, it means we've arrived and are scanning
                // We do not need to check the position. Keep scanning
                if (!m_stopped && m_owner.IsWithinPatrolRange(m_destination.Get())) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Arrived at patrol stop");
                    // Marked at once, so later frames do not start a second stop.
                    m_stopped = true;
                    m_owner.StartCoroutine(Stop());
                }
            }

            return base.Execute();
        }

        /// <summary>
        /// Waits 0 to 0.5 seconds, scans for m_stopSeconds, then heads to the next stop.
        /// </summary>
        private IEnumerator Stop() {

            // Add some randomness to stop
            float randomPreStopTime = Random.Range(0f, .5f);

            yield return new WaitForSeconds(randomPreStopTime);

            if (m_owner != null && m_owner.AIController != null) {
                m_owner.AIController.Scan(m_stopSeconds, 2f, 90f);
            }
            yield return new WaitForSeconds(m_stopSeconds);
            
            // The owner may be destroyed or dead after the waits, or on another plan, so
            // everything is checked again before moving on.
            if (m_owner != null && m_owner.AIController != null && !m_owner.IsDead && m_destination != null
                && m_owner.AIController.CurrentPlan != null && m_owner.AIController.CurrentPlan.GetCurrentMove() == this) {
                m_owner.AIController.MoveTo(m_destination.Next());
            }

            m_stopped = false;
        }
    }
}
