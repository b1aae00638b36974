/*
 * Area subclass that, when captured, first runs the base bonus, which unlocks the doors inside its
 * bounds, and then gives one elixir to each player character that is not dead at that moment. The
 * other overrides only supply its display text.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Players receive elixirs when the area is secured
    /// </summary>
    public class Apothecary : Area
    {
        public override string GetNameString()
        {
            return "Apothecary";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Apothecary</b> to receive elixirs";
        }

        public override string GetBonusString()
        {
            return "elixirs added to inventory";
        }

        public override string GetShortBonusString()
        {
            return "Elixirs Received";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            // Give elixir to all players
            var players = Game.PlayerInput.GetPlayers();

            foreach (var player in players)
            {
                // Players who are dead at capture time are skipped. Area gives its bonus only
                // once, so this area never gives them an elixir later.
                if (!player.IsDead)
                {
                    player.GiveElixir();
                }
            }
        }
    }
}
