/*
 * Passive perk that sets the owner's CoverMod to 20 when it is constructed; Create is the factory
 * form of the constructor.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_Fortify : Perk
    {
        public static string Name = "Fortify";
        const int m_coverMod = 20;
        public Perk_Fortify(Character owner) : base(owner)
        {
            owner.CoverMod = m_coverMod; 
        }
        public static Perk Create(Character owner)
        {
            return new Perk_Fortify(owner);
        }
    }

} // namespace Boomtown
