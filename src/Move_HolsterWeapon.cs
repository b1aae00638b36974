/*
 * Reloads the owner's weapon if its magazine is not full and holsters it only when full,
 * completing in the same call either way.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_HolsterWeapon : Move {

        public static string Name = "holster weapon";

        public Move_HolsterWeapon(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_HolsterWeapon(owner);
        }

        public override void Think() {
            if (m_owner.AIController != null) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Holstering weapon");
                // With 4 of 6 rounds it reloads and does not holster this time; with 6 of 6 it
                // holsters.
                if (m_owner.Weapon.GetAmmo() != m_owner.Weapon.GetMagazineSize()) {
                    m_owner.ReloadWeapon();
                } else {
                    m_owner.HolsterWeapon();
                }
                m_completed = true;
            }
        }
    }
}
