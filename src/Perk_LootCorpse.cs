/*
 * Active perk that swaps the owner's weapon for the weapon of the nearest corpse within reach.
 * Update keeps m_usable true only while FindCorpse finds a corpse. Activate_Internal searches
 * again at the moment of activation and does nothing if no corpse is found.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_LootCorpse : Perk
    {
        public static string Name = "Loot Corpse";
        const float        MAX_SQR_DISTANCE = 4;
        public Perk_LootCorpse( Character owner ) : base( owner )
        {
            m_active = true;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_LootCorpse( owner );
        }
        public override void Update()
        {
            m_usable = FindCorpse() != null;
        }
        protected override void Activate_Internal()
        {
            Character corpse = FindCorpse();
            if ( corpse != null )
            {
                m_owner.DropWeapon();
                m_owner.GiveWeapon( corpse.Weapon );
                m_owner.Weapon.PlayDrawSounds( 0.5f );
            }
        }
        public override void ShowEffect()
        {
        }
        public override void HideEffect()
        {
        }
        /// <summary>
        /// Only dead characters in the owner's line of sight that are strictly closer than 2 units
        /// (squared 4) qualify, and the nearest of them wins. Corpses at 1.5 and 1.9 units (2.25
        /// and 3.61 squared) give the first one; a corpse at exactly 2 units is skipped.
        /// </summary>
        Character FindCorpse()
        {
            Character returnVal = null;
            float     minSqrDist = MAX_SQR_DISTANCE;
            foreach ( Character character in Game.CharacterVisibility.WhoAreInLOS( m_owner ) )
            {
                if ( character.IsDead )
                {
                    float sqrDist = ( character.GetPosition() - m_owner.GetPosition() ).sqrMagnitude;
                    if ( sqrDist < minSqrDist )
                    {
                        minSqrDist = sqrDist;
                        returnVal  = character;
                    }
                }
            }
            return returnVal;
        }
    }

} // namespace Boomtown
