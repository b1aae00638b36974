/*
 * Passive perk that calls AddVisionRange with 3 once, when constructed, so each instance for one
 * owner adds another 3.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_EagleEye : Perk
    {
        public static string Name = "Eagle Eye";

        private const float m_visionBonus = 3f;

        public Perk_EagleEye(Character owner) : base(owner)
        {
            owner.AddVisionRange(m_visionBonus);
        }

        public static Perk Create(Character owner)
        {
            return new Perk_EagleEye(owner);
        }
    }
}
