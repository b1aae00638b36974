/*
 * Saloon area whose capture runs the base door unlock and then turns on blips in
 * Game.CharacterVisibility. Nothing here ever passes false to switch them off.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Securing the saloon reveals people out of sight
    /// </summary>
    public class Saloon : Area
    {
        public override string GetNameString()
        {
            return "Saloon";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Saloon</b> to detect people out of sight";
        }

        public override string GetBonusString()
        {
            return "people out of sight are detected";
        }

        public override string GetShortBonusString()
        {
            return "Whereabouts Revealed";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            Game.CharacterVisibility.EnableBlips(true);
        }
    }
}
