using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_Ricochet : Perk
    {
        public static string Name = "Ricochet";
        public Perk_Ricochet( Character owner ) : base( owner )
        {
            owner.Ricochet = true;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_Ricochet( owner );
        }
    }

} // namespace Boomtown
