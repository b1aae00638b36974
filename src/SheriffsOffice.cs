/*
 * Sheriff's office area whose capture unlocks every lockable door in Database<Door>, across the
 * whole map rather than only inside this area.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// When the players complete this objective, all doors are unlocked
    /// </summary>
    public class SheriffsOffice : Area
    {
        public override string GetNameString()
        {
            return "Sheriff's Office";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Sheriff's Office</b> to unlock all doors";
        }

        public override string GetBonusString()
        {
            return "all doors unlocked";
        }

        public override string GetShortBonusString()
        {
            return "All Doors Unlocked";
        }

        /// <summary>
        /// base.GiveBonus is not called. Lockable doors inside this area are unlocked by the
        /// map-wide pass anyway.
        /// </summary>
        protected override void GiveBonus()
        {
            // Unlock all locks in database
            var doors = Database<Door>.Find(door => door.HasLock);
            foreach (var doorID in doors)
            {
                Door door;
                // Find yields IDs. Get resolves each one to a Door, and IDs it cannot resolve are
                // skipped.
                if (doorID.Get(out door))
                {
                    door.SetLocked(false);
                }
            }
        }
    }
}
