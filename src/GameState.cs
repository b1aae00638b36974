using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Pass along any information you wish.
    /// When loading a new scene, this object will persist 
    /// </summary>
    public class GameState 
    {
        /// <summary>
        /// Holds the results of the last assessed mission; Mission.AssessResults overwrites it each
        /// time.
        /// </summary>
        public MissionResults MissionResults
        {
            get
            {
                return m_missionResults;
            }

            set
            {
                m_missionResults = value;
            }
        }

        private MissionResults m_missionResults;
    }
}
