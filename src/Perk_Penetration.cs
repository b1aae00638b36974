/*
 * Passive perk that sets the owner's Penetration flag when it is constructed; Create is the
 * factory form of the constructor.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_Penetration : Perk
    {
        public static string Name = "Penetration";
        public Perk_Penetration( Character owner ) : base( owner )
        {
            owner.Penetration = true;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_Penetration( owner );
        }
    }

} // namespace Boomtown
