/*
 * Active, view-targeted perk that throws a knife. The constructor and Refresh each create an
 * inactive knife effect under the owner, at its vision position flattened to the ground.
 * Activation aims the effect along the owner's view, initializes its Knife with the owner and
 * shows it. While the perk is being aimed, the owner's line finder draws the throw line.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_KnifeThrow : Perk
    {
        public static string Name = "Knife Throw";
        GameObject m_effect;
        public Perk_KnifeThrow( Character owner ) : base( owner )
        {
            m_active = true;
            m_targetMode   = TargetMode.View;
            m_targetSetSFX = Game.PerkAssets.Sounds.KnifeThrow;
            m_effect       = GameObject.Instantiate( Game.PerkAssets.Effects.KnifeThrow, GetSpawnPosition(), Quaternion.identity, owner.transform );
            m_effect.SetActive( false );
        }
        Vector3 GetSpawnPosition()
        {
            Vector3 pos = m_owner.GetVisionPosition();
            pos.y       = 0;
            return pos;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_KnifeThrow( owner );
        }
        public override string Hint
        {
            get { return "throw a knife along the red line"; }
        }
        protected override void Activate_Internal()
        {
            // The effect is oriented and given its owner before it is activated, and the aiming
            // line is then switched off.
            m_effect.transform.rotation = m_owner.GetVisionRotation();
            m_effect.GetComponent<Knife>().Init( m_owner );
            m_effect.SetActive( true );
            m_owner.LineFinder.Disable();
        }
        public override void ShowEffect()
        {
            m_owner.LineFinder.Set( 24, Game.PerkAssets.Colors.KnifeThrow );

        }
        public override void HideEffect()
        {
            m_owner.LineFinder.Disable();
        }
        public override void Refresh()
        {
            base.Refresh();
            // Replaces m_effect with a new inactive instance placed as in the constructor. A later
            // activation then works on an object that has not yet been shown.
            m_effect = GameObject.Instantiate( Game.PerkAssets.Effects.KnifeThrow, GetSpawnPosition(), Quaternion.identity, m_owner.transform );
            m_effect.SetActive( false );
        }
    }

} // namespace Boomtown
