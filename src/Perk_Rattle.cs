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
            // The previous modifiers are captured so they can be restored when the effect ends
            // instead of being divided back out.
            float oldFiringSpeed            = m_owner.FiringSpeedMod;
            float oldDamageReduction        = m_owner.DamageReductionMod;
            // Firing speed doubles and incoming damage halves, for 15 seconds.
            m_owner.FiringSpeedMod         *= m_firingSpeedBoost;
            m_owner.DamageReductionMod     *= m_damageReduction;
            m_owner.StartAdrenalineFX();
            Game.Time.SetTimer( m_duration, ()=>
            {
                // Restores the captured values, which overwrites any other change made to these
                // modifiers during the 15 seconds.
                m_owner.FiringSpeedMod     = oldFiringSpeed;
                m_owner.DamageReductionMod = oldDamageReduction;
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
