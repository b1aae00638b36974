/*
 * Passive perk that sets the owner's ReloadTimeMod to 0.5 when constructed, overwriting rather
 * than combining with any earlier value.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_FastLoader : Perk
    {
        public static string Name = "Speed Load";

        private const float m_reloadTimeMod = 0.5f;

        public Perk_FastLoader(Character owner) : base(owner)
        {
            owner.ReloadTimeMod = m_reloadTimeMod;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_FastLoader(owner);
        }
    }
}
