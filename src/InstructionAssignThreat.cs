/*
 * Sets one global threat level on the flagged players and on every character collected from the
 * listed spawns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Boomtown
{
    public class InstructionAssignThreat : Instruction
    {
        [SerializeField]
        private ThreatLevel m_threatLevel;
        /// <summary>
        /// One flag per player: flag i applies to player i in the order GetPlayers returns them.
        /// </summary>
        [SerializeField]
        private bool[] m_players = new bool[Game.MaxPlayerControllers];
        [SerializeField]
        private List<CharacterSpawn> m_otherTargetSpawns = new List<CharacterSpawn>();
        private List<Character> m_otherTargets = new List<Character>();
        private void Awake()
        {
            foreach (CharacterSpawn targetSpawn in m_otherTargetSpawns)
            {
                targetSpawn.OnSpawn += (Character target) =>
                {
                    m_otherTargets.Add(target);
                };
            }
        }
        public override void Execute()
        {
            List<Character> players = Game.PlayerInput.GetPlayers().ToList();
            // m_players[i] is read for each player, so the flag array must be at least as long as
            // the player list.
            for (int i = 0; i < players.Count; i++)
            {
                if (m_players[i])
                {
                    Threat.SetGlobalThreatLevel(players[i], m_threatLevel);
                }
            }

            // Only characters whose spawn fired before this call are included.
            foreach (Character target in m_otherTargets)
            {
                Threat.SetGlobalThreatLevel(target, m_threatLevel);
            }
        }
    }
}
