/*
 * Mission asset whose fields are set in the inspector and exposed read-only. The unlock properties
 * are not stored but read Game.Save on each access, so they follow the current save.
 */
using UnityEngine;

namespace Boomtown
{
    [System.Serializable]
    public class MissionData : ScriptableObject
    {
        [SerializeField] private string m_name;
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// The inspector limits this to 1 through 4; HasMembers needs at least this many saved
        /// characters.
        /// </summary>
        [SerializeField, Range(1, 4)] private int m_numAgents;
        public int NumberOfAgents 
        {
            get
            {
                return m_numAgents;
            }
        }

        [SerializeField] private string m_description;
        public string Description
        {
            get
            {
                return m_description;
            }
        }
        
        [SerializeField] private string[] m_objectives;
        public string[] Objectives
        {
            get
            {
                return m_objectives;
            }
        }

        [SerializeField] private WeaponsAvailable m_weapons;
        public WeaponsAvailable Weapons
        {
            get
            {
                return m_weapons;
            }
        }

        [SerializeField] private MissionRewards m_rewards;
        public MissionRewards Rewards
        {
            get
            {
                return m_rewards;
            }
        }

        /// <summary>
        /// Notoriety level from 1 to 10 that HasNotoriety compares against.
        /// </summary>
        [SerializeField, Range(1, 10)] private int m_requirement;
        public int Requirement
        {
            get
            {
                return m_requirement;
            }
        }

        public bool IsUnlocked
        {
            get
            {
                // Both checks must pass: with Requirement 3 and two agents, notoriety 3 and two
                // saved characters unlock it, while one character keeps it locked.
                return HasMembers && HasNotoriety;
            }
        }

        public bool HasNotoriety
        {
            get
            {
                return (Game.Save.Assess.CurrentNotoriety >= Requirement);
            }
        }

        public bool HasMembers
        {
            get
            {
                return (Game.Save.m_characters.Count >= m_numAgents);
            }
        }

        [SerializeField] private bool m_final;
        public bool Final
        {
            get
            {
                return m_final;
            }
        }
    }

    [System.Serializable]
    public class WeaponsAvailable
    {
        public int m_revolvers;
        public int m_rifles;
        public int m_shotguns;
    }

    /// <summary>
    /// Only gold and silver carry requirements; Mission.AssessResults awards bronze when both tests
    /// fail.
    /// </summary>
    [System.Serializable]
    public class MissionRewards
    {
        public int m_goldBounty;
        public MedalRequirements m_goldRequirements;

        public int m_silverBounty;
        public MedalRequirements m_silverRequirements;

        public int m_bronzeBounty;

        /// <summary>
        /// Money is the same whatever medal is earned.
        /// </summary>
        public int m_money;
    }
}
