/*
 * Passive perk that sets the owner's DualWields flag when constructed, and nothing here clears it
 * again.
 */
namespace Boomtown
{
    public sealed class Perk_DualWield : Perk
    {
        public static string Name = "Dual Wield";

        public Perk_DualWield(Character owner) : base(owner)
        {
            owner.DualWields = true;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_DualWield(owner);
        }
    }
}
