/*
 * Passive perk that sets the owner's Perceptive flag when it is constructed; Create is the factory
 * form of the constructor.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_Perceptive : Perk
    {
        public static string Name = "Perceptive";
        public Perk_Perceptive( Character owner ) : base( owner )
        {
            owner.Perceptive = true;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_Perceptive( owner );
        }
    }

} // namespace Boomtown
