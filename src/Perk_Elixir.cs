/*
 * Active perk without targeting, so Activate queues the effect directly and the owner drinks an
 * elixir. It is usable only while the owner is neither busy nor at full health, and PerkFactory
 * does not list it.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_Elixir : Perk
    {
        public static string Name = "Elixir";

        public Perk_Elixir(Character owner) : base(owner)
        {
            m_active = true;
            m_activateSFX = Game.PerkAssets.Sounds.ElixirOpen;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_Elixir(owner);
        }

        public override void Update()
        {
            m_usable = !m_owner.IsBusy && !m_owner.IsFullHealth;
        }

        protected override void Activate_Internal()
        {
            m_owner.DrinkElixir();
        }

        public override void ShowEffect() { }

        public override void HideEffect() { }
    }
}
