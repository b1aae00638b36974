/*
 * Runs a recruitment exchange. The script starts the player agent's money inquiry as a coroutine
 * and reads its response. If at least 150 is offered, the money passes from agent to client and
 * success is recorded. OnInterrupt stops that stored inquiry, and OnComplete adds the client's
 * character to Game.PlayerInput only after success.
 */
using UnityEngine;
using System.Collections;

namespace Boomtown
{
    public class RecruitInteraction : Interaction
    {
        private Coroutine m_coroutine;
        private bool m_successful;

        public RecruitInteraction(CharacterController agent, CharacterController client)
            : base(agent, client)
        {
        }

        override public IEnumerator Script()
        {
            PlayerController playerAgent = m_agent as PlayerController;

            IEnumerator inquiry = playerAgent.InquireRecruitMoney();
            // The coroutine is kept so OnInterrupt can stop it. Yielding it waits for the inquiry
            // to finish, and inquiry.Current then holds its last yielded value.
            m_coroutine = m_agent.StartCoroutine(inquiry);
            yield return m_coroutine;

            // Handle the agent's response
            RecruitResponse response = inquiry.Current as RecruitResponse;
            if (!response.m_cancelled)
            {
                // For example, an offer of 150 is accepted and 149 is refused.
                if (response.m_money >= 150)
                {
                    yield return m_client.Say("Sure, I'll join your gang.", 2.0f);
                    m_agent.TakeMoney(response.m_money);
                    m_client.GiveMoney(response.m_money);
                    m_successful = true;
                }
                else
                {
                    yield return m_client.Say("$" + response.m_money.ToString() + "? You think so little of me.", 2.0f);
                }
            }
        }

        override protected void OnInterrupt()
        {
            PlayerController playerAgent = m_agent as PlayerController;
            playerAgent.StopCoroutine(m_coroutine);
            playerAgent.InterruptRecruitment();
        }

        override protected void OnComplete()
        {
            // Refused or cancelled offers leave both characters unchanged.
            if (m_successful)
            {
                // Taken first: the client controller is replaced when the character joins.
                Character recruit = m_client.GetCharacter();
                Game.PlayerInput.AddCharacter(recruit, true);
                recruit.Controller.SetPlayer();
            }
        }
    }
}
