/*
 * Active, view-targeted perk that blinds enemies in the owner's field of view for 5 seconds. While
 * aiming, the owner's FOV display narrows to a 30° cone with range 7.5. Activation shows the sand
 * effect and blinds the targets. Over the next 0.5 seconds it widens the display again, and then
 * DefaultFOVSettings restores it. The constructor and Refresh each create the inactive sand effect
 * under the owner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_PocketSand : Perk
    {
        public static string Name = "Pocket Sand";
        GameObject           m_effect;
        float                m_range         = 7.5f;
        float                m_angle         = 30;
        float                m_duration      = 5;
        float                m_fovBlendTime  = 0.5f;
        float                m_distanceFade  = 0.05f;


        public Perk_PocketSand( Character owner ) : base( owner )
        {
            m_active         = true;
            m_targetMode     = TargetMode.View;
            m_targetSetSFX   = Game.PerkAssets.Sounds.SandGrabbed;
            UsesFOV          = true;
            m_effect         = GameObject.Instantiate( Game.PerkAssets.Effects.PocketSand, m_owner.GetVisionPosition(), Quaternion.identity, owner.transform );
            m_effect.SetActive( false );
        }
        public static Perk Create( Character owner )
        {
            return new Perk_PocketSand( owner );
        }
        public override string Hint
        {
            get { return "blind enemies inside the cone"; }
        }
        protected override void Activate_Internal()
        {
            m_effect.transform.rotation = m_owner.GetVisionRotation();
            m_effect.SetActive( true );
            HashSet<Character> characters = GetEnemiesInside();
            foreach ( Character character in characters )
            {
                character.Blind( m_duration );
            }
            // Blinding four or more characters in one throw unlocks a Steam achievement.
            if ( characters.Count >= 4 )
            {
                SteamAchievements.Unlock( SteamAchievements.SOLDIER_OF_MISFORTUNE );
            }
			// Each timer step blends from the aiming cone toward a 90° cone with range 15 and fade
			// 0.15, while the color's alpha falls to 0. At 0.25 s of 0.5 s, t is 0.5, giving 60°,
			// 11.25, 0.1 and half the alpha. When the timer ends, DefaultFOVSettings runs.
			Game.Time.SetTimer( m_fovBlendTime, m_owner.DefaultFOVSettings, ( elapsed ) =>
			{
				float t = elapsed / m_fovBlendTime;
				float a = Mathf.Lerp( m_angle, 90, t );
				float d = Mathf.Lerp( m_range, 15, t );
				float f = Mathf.Lerp( m_distanceFade, 0.15f, t );
				Color c = Game.PerkAssets.Colors.PocketSand;
				c.a     = Mathf.Lerp( c.a, 0, t );
				m_owner.SetFOVSettings( a, d, f, c );
			} );
        }
        public override void ShowEffect()
        {
            m_owner.SetFOVSettings( m_angle, m_range, m_distanceFade, Game.PerkAssets.Colors.PocketSand );
        }
        public override void HideEffect()
        {
            m_owner.DefaultFOVSettings();
        }
        public override void Refresh()
        {
            base.Refresh();
            m_effect = GameObject.Instantiate( Game.PerkAssets.Effects.PocketSand, m_owner.GetVisionPosition(), Quaternion.identity, m_owner.transform );
            m_effect.SetActive( false );
        }
        /// <summary>
        /// Targets are living, non-player-owned characters in the owner's FOV within 7.5 units
        /// (squared 56.25). Using a set means each one is blinded once.
        /// </summary>
        HashSet<Character> GetEnemiesInside()
        {
            HashSet<Character> returnVal = new HashSet<Character>();
            float              sqrRange  = m_range * m_range;
            foreach ( Character character in Game.CharacterVisibility.WhoAreInFOV( m_owner ) )
            {
                if ( !character.IsDead && !character.IsPlayerOwned() )
                {
                    if ( character.GetSqrDistance( m_owner ) <= sqrRange )
                    {
                        returnVal.Add( character );
                    }
                }
            }
            return returnVal;
        }
    }

} // namespace Boomtown
