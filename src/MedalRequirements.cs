using System;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Limits are only enforced when their matching Required flag is set; with neither set,
    /// ToString yields just "Complete" and Test always passes.
    /// </summary>
    [Serializable]
    public class MedalRequirements
    {
        public bool m_timeLimitRequired;
        [Range(30, 300)]
        public int m_timeLimit;

        public bool m_deathLimitRequired;
        [Range(0, 4)]
        public int m_deathLimit;

        public override string ToString()
        {
            //start with base string
            string str = "Complete";

            //append if there's a time limit
            if (m_timeLimitRequired)
            {
                // m_timeLimit is passed as a whole number of seconds, within the inspector range
                // of 30 to 300.
                str += " in " + TimeManager.ConvertTimeToString(m_timeLimit);
            }

            //append if there's a death limit
            if (m_deathLimitRequired)
            {
                // Plural unless exactly one, so a limit of 0 reads "with 0 deaths".
                str += " with " + m_deathLimit + " " + ((m_deathLimit != 1) ? "deaths" : "death");
            }

            return str;
        }

        /// <summary>
        /// Both limits are inclusive: a run of exactly m_timeLimit seconds with exactly
        /// m_deathLimit deaths still passes.
        /// </summary>
        public bool Test(float time, int deaths)
        {
            //if the time or death boundaries are broken, indicate that
            if ((m_timeLimitRequired && m_timeLimit < time) || (m_deathLimitRequired && m_deathLimit < deaths))
            {
                return false;
            }

            //otherwise, all is well
            return true;
        }
    }
}
