/*
 * Active perk that, for 15 seconds, doubles the owner's FiringSpeedMod and halves its
 * DamageReductionMod while the adrenaline effect plays. The change is multiplied in and divided
 * back out when the timer fires, so a modifier of 1 becomes 2 and then returns to 1.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_Rattle : Perk
    {
        public static string Name = "Adrenaline";
        float                m_duration            = 15;
        float                m_damageReduction     = 0.5f;
        float                m_firingSpeedBoost    = 2f;
        public Perk_Rattle( Character owner ) : base( owner )
        {
            m_active     = true;
            m_activateSFX = Game.PerkAssets.Sounds.Adrenaline;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_Rattle( owner );
        }
        protected override void Activate_Internal()
        {
            // Both modifiers are scaled rather than assigned, so other changes already applied to
            // them are kept.
            m_owner.FiringSpeedMod         *= m_firingSpeedBoost;
            m_owner.DamageReductionMod     *= m_damageReduction;
            m_owner.StartAdrenalineFX();
            Game.Time.SetTimer( m_duration, ()=>
            {
                // The boosts are divided back out, so an activation while another still runs
                // leaves the modifiers as they were before both.
                m_owner.FiringSpeedMod     /= m_firingSpeedBoost;
                m_owner.DamageReductionMod /= m_damageReduction;
                m_owner.StopAdrenalineFX();
            } );
        }

        public override void ShowEffect()
        {

        }
        public override void HideEffect()
        {

        }
    }

} // namespace Boomtown
