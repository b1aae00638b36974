using UnityEngine;

namespace Boomtown
{
    // Summary: Modules that change any of the core gameplay to make the game harder or easier.
    public class GameplayMods
    {
        /// <summary>
        /// Flat coverage points added for friendly users, on the same percent scale as Cover
        /// coverage.
        /// </summary>
        public int m_coverBonus = 0;
        public float m_speedBonus = 0;
    }
}
