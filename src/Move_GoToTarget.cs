/*
 * Makes the owner go to its current target through the AI's follow routine. On each Think call it
 * restarts the follow when the target changes and fails once the target appears dead. The Arrived
 * callback stops following and completes the move.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_GoToTarget : Move {

        public static string Name = "go to target";

        private Character m_target;

        public Move_GoToTarget(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_GoToTarget(owner);
        }

        public override void Think() {
            Game.Log(Game.DebugCategory.AI, m_owner, "Going to Target");
            // The first call captures the target and starts following; with no target the move
            // fails at once.
            if (m_target == null) {
                m_target = m_owner.GetTarget();
                if (m_target == null) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Cannot go to NULL target");
                    m_failed = true;
                    return;
                }
                m_owner.AIController.FollowTarget(m_owner.GetTarget(), Arrived, true);
            }

            if (m_owner.AIController != null) {

                // Update if target has changed
                if (m_target != m_owner.GetTarget()) {
                    m_target = m_owner.GetTarget();
                    m_owner.AIController.FollowTarget(m_owner.GetTarget(), Arrived, true);
                }

                // Fail if target has died
                if (m_target != null) {
                    if (m_target.IsApparentlyDead) {
                        Game.Log(Game.DebugCategory.AI, m_owner, "Target destination is dead");
                        m_failed = true;
                    }
                }
            }
        }

        private void Arrived(Character target) {
            Game.Log(Game.DebugCategory.AI, m_owner, "Arrived at target");
            // Following is stopped explicitly here.
            m_owner.AIController.StopFollowing();
            m_completed = true;
        }
    }
}
