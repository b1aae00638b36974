/*
 * Passive perk that sets the owner's BackShotDamageMod to 2 on construction, replacing any earlier
 * value. PerkFactory has no entry for it.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_Dastardly : Perk
    {
        public static string Name = "dastardly";

        private const float m_criticalDamage = 2f;

        public Perk_Dastardly(Character owner) : base(owner)
        {
            owner.BackShotDamageMod = m_criticalDamage;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_Dastardly(owner);
        }
    }
}
