/*
 * Serializable outcome record; Mission.AssessResults fills it and stores it on Game.State.
 */
using UnityEngine;

namespace Boomtown
{
    [System.Serializable]
    public class MissionResults
    {
        public bool m_successful;
        /// <summary>
        /// Defaults to Complete until set.
        /// </summary>
        public MissionState m_state = MissionState.Complete;
        public float m_time;
        public int m_kills;
        public int m_deaths;
        public Medal m_medal;
        public int m_bounty;
        public int m_money;
        public int m_xp;
    }
}
