/*
 * Stops the owner and hands its current target to the AI's follow routine, completing in the same
 * call without waiting for the following to end.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FollowTarget : Move {

        public static string Name = "follow target";

        public Move_FollowTarget(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FollowTarget(owner);
        }

        public override void Think() {
            if (m_owner.AIController != null) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Start following");
                m_owner.StopMoving();
                m_owner.AIController.FollowTarget(m_owner.GetTarget());
                m_completed = true;
            }
        }
    }
}
