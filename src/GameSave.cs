using System.Collections.Generic;
using System.Linq;

namespace Boomtown
{
    /// <summary>
    /// The gang's campaign record, written to disk by SaveSystem under the gang's name.
    /// </summary>
    [System.Serializable]
    public class GameSave
    {
        public string m_gang;
        public int m_bounty;
        public int m_money;
        public Difficulty m_difficulty;
        public bool m_permadeath;
        public bool m_jailbroke;
        public List<CharacterSave> m_characters = new List<CharacterSave>();
        public List<CharacterSave> m_prospects = new List<CharacterSave>();
        // Members lost to permadeath.
        public List<CharacterSave> m_inactive = new List<CharacterSave>();
        public List<MissionSave> m_missions = new List<MissionSave>();
        public GameStats m_stats = new GameStats();
        public List<string> m_usedNicknameRules = new List<string>();

        public Assessor Assess { get { return new Assessor(this); } }

        public void Save()
        {
            SaveSystem.SaveGame(this);
        }

        /// <summary>
        /// Records the assessed results (Game.State.MissionResults) of a won mission: keeps the
        /// best medal, pays the bounty and money, counts the mission for each agent, moves agents
        /// who died to m_inactive under permadeath and unlocks the next mission of the campaign.
        /// </summary>
        public void CompleteMission(Mission mission)
        {
            MissionResults results = Game.State.MissionResults;
            MissionSave save = m_missions.Find(x => x.m_name == mission.Name);
            if (save == null)
            {
                save = new MissionSave() { m_name = mission.Name };
                m_missions.Add(save);
            }
            save.m_results.Add(results);
            save.m_completed = true;
            if (results.m_medal > save.m_receivedMedal)
            {
                save.m_receivedMedal = results.m_medal;
            }
            m_bounty += results.m_bounty;
            m_money += results.m_money;

            // The dead have left PlayerInput's controllers; their corpses keep their saves.
            List<CharacterSave> dead = UnityEngine.Object.FindObjectsOfType<Character>().Where(character => character.IsDead).Select(character => character.m_save).ToList();
            foreach (Manifest.Agent agent in Frontend.Manifest.m_agents)
            {
                CharacterSave member = m_characters.Find(cs => cs.m_id == agent.m_id);
                if (member == null)
                {
                    continue;
                }
                member.m_missions++;
                if (m_permadeath && dead.Contains(member))
                {
                    m_characters.Remove(member);
                    m_inactive.Add(member);
                }
            }

            // Game.Campaign is the campaign in order: the mission after this one opens.
            int next = Game.Campaign.FindIndex(data => data.Name == mission.Name) + 1;
            if (next > 0 && next < Game.Campaign.Count && !m_missions.Any(x => x.m_name == Game.Campaign[next].Name))
            {
                m_missions.Add(new MissionSave() { m_name = Game.Campaign[next].Name });
            }
        }

        /// <summary>
        /// The best bounty earned so far on the mission. Each run is paid only its gain over the
        /// previous best, so the paid bounties add up to the best one.
        /// </summary>
        public int GetPreviousBounty(string name)
        {
            MissionSave save = m_missions.Find(x => x.m_name == name);
            return save == null ? 0 : save.m_results.Sum(result => result.m_bounty);
        }

        /// <summary>
        /// Notoriety (1 to 10) grows with the total bounty; it is also the gang's size limit.
        /// </summary>
        public class Assessor
        {
            // The bounty at which each notoriety level starts, from level 1.
            private static readonly int[] NOTORIETY_BOUNTY = { 0, 1000, 2500, 5000, 10000, 20000, 40000, 75000, 125000, 200000 };

            private GameSave m_save;

            public Assessor(GameSave save)
            {
                m_save = save;
            }

            public int CurrentNotoriety { get { return NOTORIETY_BOUNTY.Count(bounty => m_save.m_bounty >= bounty); } }
            public bool IsMaxNotoriety { get { return CurrentNotoriety == NOTORIETY_BOUNTY.Length; } }
            // The bounty of the next level; at the maximum, the last one.
            public int NextBounty { get { return NOTORIETY_BOUNTY[System.Math.Min(CurrentNotoriety, NOTORIETY_BOUNTY.Length - 1)]; } }
        }
    }
}
