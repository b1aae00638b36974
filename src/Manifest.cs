/*
 * Plain data for a mission: mission and town strings, an agent count, and a list of agents each
 * with a Guid and a weapon number.
 */
using System.Collections.Generic;
using System;

namespace Boomtown
{
    public class Manifest
    {
        public string m_mission;
        public string m_town;
        public int m_numAgents;

        public List<Agent> m_agents = new List<Agent>();

        public class Agent
        {
            public Guid m_id;
            public int m_weapon;
        }
    }
}
