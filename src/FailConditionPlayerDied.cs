/*
 * Fails only when the chosen player has died while a required objective is still incomplete.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Boomtown
{
    public class FailConditionPlayerDied : FailCondition
    {
        [SerializeField]
        private List<Objective> m_mustCompleteObjectives;
        [SerializeField, Range(0, 4)]
        private int m_playerId;
        private bool m_playerDied;
        private void OnGameReady()
        {
            List<Character> players = Game.PlayerInput.GetPlayers().ToList();
            // m_playerId indexes the list as it is at this moment, so it must be below the number
            // of players.
            players[m_playerId].OnDeath += () => m_playerDied = true;
        }
        public override bool HasFailed()
        {
            if (m_mustCompleteObjectives.Any(objective => !objective.IsComplete()) && m_playerDied)
            {
                return true;
            }
            return false;
        }
    }
}
