/*
 * Moves the owner to the current node of its AI follow path with a random stop distance between
 * 0.1 and 0.3. The path is advanced on arrival. Think starts the move only once, and the Arrival
 * callback completes it.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FollowPath : Move {

        public static string Name = "follow path";

        private bool m_started;
        private float m_stopDistance = 0.2f;

        public Move_FollowPath(Character owner) : base(owner) {
            RandomizeStopDistance();
        }

        public static Move Create(Character owner) {
            Debug.Log(owner.m_name.First + " Follow path created " + Game.Time.GetGameTimeString());
            return new Move_FollowPath(owner);
        }

        /// <summary>
        /// Only offered when the AI has a follow path.
        /// </summary>
        public static bool Precondition(Character owner) {
            return owner.AIController.HasFollowPath();
        }

        public override void Think() {
            if (m_started) {
                return;
            }
            m_owner.AIController.MoveTo(m_owner.AIController.GetCurrentFollowPathNode(), Arrival, stopDistance: m_stopDistance);
            m_started = true;
        }

        private void Arrival() {
            // The guard stops a repeated callback from advancing the path past more than one node.
            if (!m_completed) {
                m_owner.AIController.AdvancePath();
                RandomizeStopDistance();
            }
            m_completed = true;
        }

        private void RandomizeStopDistance() {
            m_stopDistance = Random.Range(.1f, .3f);
        }
    }
}
