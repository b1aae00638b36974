/*
 * Makes the owner shoot its current target until the target is gone or appears dead. Think stops
 * the owner and starts shooting once. Execute clears the target and completes when either end
 * condition is met.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_ShootTarget : Move {

        public static string Name = "shoot target";

        private bool m_started;

        public Move_ShootTarget(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_ShootTarget(owner);
        }

        public override void Think() {
            if (m_started) {
                return;
            }
            m_owner.StopMoving();
            Game.Log(Game.DebugCategory.AI, m_owner, "Start shooting");

            Character target = m_owner.GetTarget();
            // ShootingStarts is only signalled for a visible target, but ShootTarget is issued
            // either way.
            if (target != null && Game.CharacterVisibility.HasLOS(m_owner, target)) {
                m_owner.AIController.ShootingStarts();
            }
            m_owner.Controller.ShootTarget();
            m_started = true;
        }

        public override bool Execute() {

            if (!m_completed) {
                Character target = m_owner.GetTarget();
                // A null target and an apparently dead one both clear the target and complete;
                // only the log message differs.
                if (target == null) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Target lost");
                    m_owner.Controller.ClearTarget();
                    m_completed = true;
                } else if (target.IsApparentlyDead) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Target killed");
                    m_owner.Controller.ClearTarget();
                    m_completed = true;
                }
            }

            return base.Execute();
        }
    }
}
