/*
 * Mercantile area whose capture runs the base door unlock and then calls RefreshPerks on each
 * player character alive at that moment. The other overrides supply display text.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Players get their used talents back when the area is secured
    /// </summary>
    public class Mercantile : Area
    {
        public override string GetNameString()
        {
            return "Mercantile";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Mercantile</b> to refresh talents";
        }

        public override string GetBonusString()
        {
            return "used talents available for 2nd use";
        }

        public override string GetShortBonusString()
        {
            return "Used Talents Restored";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            var players = Game.PlayerInput.GetPlayers();

            foreach (var player in players)
            {
                // Players who are dead at capture are skipped. Because the bonus runs once per
                // area, they never get a refresh from it later.
                if (!player.IsDead)
                {
                    player.RefreshPerks();
                }
            }
        }
    }
}
