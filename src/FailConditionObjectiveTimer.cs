/*
 * Fails a mission slot when its objectives are not all complete by the time a UI countdown runs
 * out. Start locks the dependent objectives and starts the countdown, whose callback only raises a
 * flag, and HasFailed acts on that flag. The first HasFailed call after time runs out reacts once:
 * if every objective is complete it unlocks the dependents and swaps in the post-timer failure
 * text, and otherwise it reports failure.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    /***
    If the player fails to complete X objectives before time is up, then the objective has failed.
    ***/

    public class FailConditionObjectiveTimer : FailCondition
    {
        [SerializeField]
        private List<Objective> m_objectives; // objectives in slot
        [SerializeField]
        private float m_timeLimit; // in seconds
        [SerializeField]
        private string m_timerTitle;
        [SerializeField]
        private string m_postTimerFailureText;


        private bool m_timeLimitReached;
        private bool m_handledTimeLimit;

        [SerializeField]
        private Objective[] m_dependents;

        private void Awake()
        {
        }

        private void Start()
        {
            // Disable dependent objectives
            foreach (Objective objective in m_dependents)
            {
                objective.Lock();
            }

            Game.UI.ObjectiveTimer.Set(m_timerTitle, m_timeLimit, () =>
            {
                // Only a flag is set here, and the reaction happens on the next HasFailed call.
                m_timeLimitReached = true;
            });
        }

        public override bool HasFailed()
        {
            if (m_timeLimitReached)
            {
                // This is checked again on every call after time runs out. An empty objective list
                // counts as all complete.
                bool hasFailed = m_objectives.Any(objective => !objective.IsComplete());

                if (!m_handledTimeLimit)
                {
                    if (!hasFailed)
                    {
                        // Player succeeded in time, change failure text
                        m_failureText = m_postTimerFailureText;
                        // Enable dependent objectives
                        UnlockDependents();
                    }
                    
                    // Guards the one-time handling, so the dependents unlock and the failure text
                    // changes at most once.
                    m_handledTimeLimit = true;
                }

                return hasFailed;
            }

            return false;
        }

        private void UnlockDependents()
        {
            foreach (Objective objective in m_dependents)
            {
                objective.Unlock();
            }
        }
    }
}
