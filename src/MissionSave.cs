using System.Collections.Generic;

namespace Boomtown
{
    /// <summary>
    /// A mission the gang has unlocked, with the results of every completed run and the best medal.
    /// </summary>
    [System.Serializable]
    public class MissionSave
    {
        public string m_name;
        public bool m_completed;
        public Medal m_receivedMedal;
        public List<MissionResults> m_results = new List<MissionResults>();
    }
}
