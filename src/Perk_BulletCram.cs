/*
 * Passive perk whose only effect adds one to the owner's ExtraBulletsMod when constructed,
 * stacking with other additions.
 */
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_BulletCram : Perk
    {
        public static string Name = "Bullet Cram";

        public Perk_BulletCram(Character owner) : base(owner)
        {
            owner.ExtraBulletsMod += 1;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_BulletCram(owner);
        }
    }
}
