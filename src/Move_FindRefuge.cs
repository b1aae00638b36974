/*
 * Sends the owner to the closest building and ends the flight only from the arrival callback,
 * which clears Fleeing, completes the move and calls EndFlee.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FindRefuge : Move {

        public static string Name = "find refuge";

        public Move_FindRefuge(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FindRefuge(owner);
        }

        public override void Think() {
            m_owner.Controller.MoveTo(Game.AreaManager.GetClosestBuilding(m_owner.GetPosition()), delegate () {
                m_owner.AIController.Fleeing = false;
                m_completed = true;
                m_owner.EndFlee();
            });
            m_owner.AIController.Fleeing = true;
        }
    }
}
