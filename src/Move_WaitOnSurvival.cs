/*
 * Holds the owner in place while it waits out a threat. Each Think call stops the owner and
 * completes only when the AI reports being safe and the worst threat is in line of sight. If that
 * threat is firing the owner flees from it; otherwise it raises its hands. Owners without an
 * AIController only log an error.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_WaitOnSurvival : Move {

        public static string Name = "wait on survival";

        public Move_WaitOnSurvival(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_WaitOnSurvival(owner);
        }

        public override void Think() {
            m_owner.StopMoving();
            AIController controller = m_owner.Controller as AIController;
            if (controller != null) {
                Character worstThreat = m_owner.AIController.Threat.GetWorstThreat();

                bool seesThreat = worstThreat != null && Game.CharacterVisibility.HasLOS(m_owner, worstThreat);
                // Both conditions are needed: being safe without seeing the threat keeps the move
                // open.
                m_completed = controller.IsSafe() && seesThreat;

                // Keep raising hands while threat is seen
                m_owner.AIController.Fleeing = seesThreat;
                m_owner.AIController.Surrendered = seesThreat;

                // Flee if line of sight on external source of fire and log as Fleeing
                if (worstThreat != null && worstThreat.IsFiring) {
                    m_owner.Flee(worstThreat.GetPosition());
                    m_owner.AIController.Fleeing = true;
                } else {
                    // Raise hands and log as Surrendered
                    m_owner.RaiseHands();
                    m_owner.AIController.Fleeing = false;
                    m_owner.AIController.Surrendered = true;
                }
            } else {
                Debug.LogError("Wait On Survival called on non AI");
            }
        }
    }
}
