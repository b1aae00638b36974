/*
 * Livery area whose capture runs the base door unlock and then adds 1.3 to the shared speed bonus
 * in Game.Instance.GameplayMods.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Move faster
    /// </summary>
    public class Livery : Area
    {
        private const float m_speedBonus = 1.3f;
      
        public override string GetNameString()
        {
            return "Livery";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Livery</b> to gain speed bonus";
        }

        public override string GetBonusString()
        {
            return "speed bonus gained";
        }

        public override string GetShortBonusString()
        {
            return "Movement Hastened";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            // Added onto whatever m_speedBonus already holds, so each captured Livery raises it by
            // another 1.3.
            Game.Instance.GameplayMods.m_speedBonus += m_speedBonus;
        }
    }
}
