/*
 * On Awake the mission registers with Game, collects the Objective and FailCondition components on
 * its own GameObject and activates its children. Check recomputes the state from them on each
 * call, and AssessResults turns the last state into a MissionResults with medal, bounty, money and
 * XP, stored on Game.State. OnGameReady must have filled the player list before AssessResults
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    public class Mission : MonoBehaviour
    {
        [SerializeField] private MissionData m_data;
        public MissionData Data
        { 
            get
            {
                return m_data;
            }
        }

        public string Name
        {
            get
            {
                return m_data.Name;
            }
        }

        // References
        private List<Objective> m_objectives;
        public List<Objective> Objectives
        {
            get
            {
                return m_objectives;
            }
        }

        private List<FailCondition> m_failConditions;
        public List<FailCondition> Conditions
        {
            get
            {
                return m_failConditions;
            }
        }

        private MissionState m_state;
        private List<Character> m_players;

        /// <summary>
        /// Runs in the editor when values change, renaming the GameObject to the assigned data's
        /// name.
        /// </summary>
        private void OnValidate()
        {
            if((m_data != null) && (name != m_data.Name))
            {
                name = m_data.Name;
            }
        }

        private void Awake()
        {
            Game.Instance.AddMission(this);

            m_objectives = GetComponents<Objective>().ToList();
            m_failConditions = GetComponents<FailCondition>().ToList();

            // Enable members
            for(int i = 0; i < transform.childCount; i++)
            {
                // Only direct children are activated; deeper objects keep their own active flag.
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        private void OnGameReady()
        {
            // Holds the characters of the controlled players; AssessResults reads kills and deaths
            // from this list.
            m_players = Game.PlayerInput.GetControlled().Values.Select(player => player.GetCharacter()).ToList();
        }

        public MissionState Check()
        {
            // Completion is tested before failure, so if all objectives finish while a fail
            // condition trips, the result is Complete; the state is kept for AssessResults.
            m_state = MissionState.Live;

            if(IsComplete())
            {
                m_state = MissionState.Complete;
            }
            else if(IsFailed())
            {
                m_state = MissionState.Failure;
            }

            return m_state;
        }

        private bool IsFailed()
        {
            // All over an empty player collection is true, so with no players the mission counts
            // as failed.
            bool gameOver = Game.PlayerInput.GetPlayers().All(player => player.IsDead);
            return  gameOver ||
                    m_objectives.Any(objective => objective.IsFailed()) ||
                    m_failConditions.Any(condition => condition.HasFailed());
        }

        private bool IsComplete()
        {
            return m_objectives.All(objective => objective.IsComplete());
        }

        public void AssessResults()
        {
            MissionResults results = new MissionResults();
            // A state still Live when results are taken is recorded as Timeout.
            results.m_state = (m_state == MissionState.Live) ? MissionState.Timeout : m_state;
            results.m_time = Game.GetPlayTime();
            results.m_kills = m_players.Sum(player => Game.Stats[player].m_kills);
            results.m_deaths = m_players.Count(player => player.IsDead);

            // Determine medal
            results.m_medal = Medal.None;
            int lastBounty = Game.Save.GetPreviousBounty(Name);
            // Gold is tried first, then silver; bronze has no test and is the fallback, so the
            // medal never stays None here.
            if(m_data.Rewards.m_goldRequirements.Test(results.m_time, results.m_deaths))
            {
                results.m_medal = Medal.Gold;
                results.m_bounty = m_data.Rewards.m_goldBounty;
            }
            else if(m_data.Rewards.m_silverRequirements.Test(results.m_time, results.m_deaths))
            {
                results.m_medal = Medal.Silver;
                results.m_bounty = m_data.Rewards.m_silverBounty;
            }
            else
            {
                results.m_medal = Medal.Bronze;
                results.m_bounty = m_data.Rewards.m_bronzeBounty;
            }

            results.m_money = m_data.Rewards.m_money;
            // XP uses the full medal bounty, before the reduction below: a 250 bounty gives 25 XP.
            results.m_xp = Mathf.RoundToInt(results.m_bounty * 0.1f);

            // De-rank
            if(results.m_bounty > lastBounty)
            {
                // Only the gain over the bounty recorded for this mission name is paid: 500 after
                // a previous 300 gives 200, and 300 after a previous 500 gives 0.
                results.m_bounty -= lastBounty;
            }
            else
            {
                results.m_bounty = 0;
            }

            // Set state
            Game.State.MissionResults = results;
        }
    }
}
