/*
 * Church area whose capture runs the base door unlock and then adds 10 to the shared cover bonus
 * in Game.Instance.GameplayMods. Each Church instance adds it at most once.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Gives players a boost to cover bonus for the duration of the mission
    /// </summary>
    public class Church : Area
    {
        private const int m_coverBonus = 10;

        public override string GetNameString()
        {
            return "Church";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Church</b> to increase cover protection by 10%";
        }

        public override string GetBonusString()
        {
            return "cover protection increased by 10%";
        }

        public override string GetShortBonusString()
        {
            return "All Cover +10%";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            // The bonus is added onto the existing value, so two captured churches would raise it
            // by 20.
            Game.Instance.GameplayMods.m_coverBonus += m_coverBonus;
        }
    }
}
