/*
 * Active perk that heals player characters within 5 units of the owner over five ticks, one second
 * apart. Activation ticks once immediately and starts a repeating timer for the rest. The range
 * ring shown while aiming stays up until the ticks are spent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_Remedy : Perk
    {
        public static string Name = "Remedy";
        float                m_tickRate      = 1;      
        float                m_healPerTick   = 10;
        float                m_range         = 5;
        const int            m_totalTicks    = 5;
        int                  m_tickLeft;
        uint                 m_timerId;
        public Perk_Remedy( Character owner ) : base( owner )
        {
            m_active     = true;
            m_activateSFX = Game.PerkAssets.Sounds.RemedyOpen;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_Remedy( owner );
        }
        protected override void Activate_Internal()
        {
            m_tickLeft      = m_totalTicks;
            // The fraction is set here on activation, replacing the initial 10. A character with
            // 100 maximum health gets RoundToInt(100 × 0.1) = 10 per tick.
            m_healPerTick   = 0.1f;
            // The immediate tick uses the first of the five, so the timer's first four calls use
            // the rest and its fifth call ends the heal.
            Tick();
            // A heal still ticking from an earlier activation stops, so only one timer runs.
            Game.Time.CancelTimer( m_timerId );
            m_timerId       = Game.Time.SetTimer( m_tickRate, Tick, null, true );
        }
        public override void ShowEffect()
        {
            Color c    = Game.PerkAssets.Colors.Remedy;
            c.a        = 0.6f;
            m_owner.RangeFinder.Set( m_range, c );
        }
        public override void HideEffect()
        {
            // While ticks remain, Tick owns the ring and fades it itself at the end, so hiding the
            // aim effect leaves the ring up.
            if ( m_tickLeft > 0 )
            {
                return;
            }
            m_owner.RangeFinder.FadeOut();
        }
        void Tick()
        {
            // Once the five ticks are spent, a further timer call fades the ring and cancels the
            // repeating timer.
            if ( m_tickLeft <= 0 )
            {
                m_owner.RangeFinder.FadeOut();
                Game.Time.CancelTimer( m_timerId );
                return;
            }
            Game.SFX.Play(Game.PerkAssets.Sounds.RemedyPour);
            m_owner.RangeFinder.Timer( m_range, Game.PerkAssets.Colors.Remedy, 0.1f, 0.6f, 1, 0.75f );
            GetPlayersInside().ForEach((Character player)=>
            {
                player.Heal(Mathf.RoundToInt(player.GetMaxHealth() * m_healPerTick));
            });
            --m_tickLeft;
        }
        /// <summary>
        /// Living player-controlled characters within 5 units (squared 25) of the owner's position
        /// are gathered for one heal each.
        /// </summary>
        List<Character> GetPlayersInside()
        {
            List<Character> returnVal = new List<Character>();
            float           sqrRange  = m_range * m_range;
            foreach ( PlayerController player in Game.PlayerInput.GetControlled().Values )
            {
                if ( !player.IsDead && Vector3.SqrMagnitude( player.GetPosition() - m_owner.GetPosition() ) <= sqrRange )
                {
                    returnVal.Add( player.GetCharacter() );
                }
            }
            return returnVal;
        }
    }

} // namespace Boomtown
