/*
 * Passive perk that sets the owner's SecureTimeMod to 2 when constructed. Like the other setter
 * perks, it replaces the previous value rather than combining with it.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_FastSecure : Perk
    {
        public static string Name = "Fast Secure";

        private const float m_secureTimeMod = 2f;

        public Perk_FastSecure(Character owner) : base(owner)
        {
            owner.SecureTimeMod = m_secureTimeMod;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_FastSecure(owner);
        }
    }
}
