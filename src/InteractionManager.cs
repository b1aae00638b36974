/*
 * Runs scripted exchanges between two character controllers and tracks them by integer id.
 * Building an Interaction starts its script at once as a coroutine on the agent. When the script
 * ends, both controllers are told and the interaction marks itself complete. The manager chooses
 * recruit or dismissal by context, hands back an id, removes completed entries each frame and can
 * interrupt one by id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    public abstract class Interaction
    {
        protected CharacterController m_agent;
        protected CharacterController m_client;

        private bool m_completed;
        private Coroutine m_coroutine { get; set; }

        public Interaction(CharacterController agent, CharacterController client)
        {
            m_agent = agent;
            m_client = client;
            // Unity runs the coroutine up to its first yield inside StartCoroutine, so Script
            // begins before any subclass constructor body and before m_coroutine is assigned.
            m_coroutine = m_agent.StartCoroutine(Run());
        }

        private System.Collections.IEnumerator Run()
        {
            yield return Script();
            Complete();
        }

        public abstract System.Collections.IEnumerator Script();

        public virtual void Interrupt()
        {
            // Stopping the coroutine means Complete never runs, so an interrupted interaction is
            // not marked complete and the controllers get no EndInteraction from it.
            m_agent.StopCoroutine(m_coroutine);
            OnInterrupt();
        }

        protected virtual void OnInterrupt()
        {
        }

        private void Complete()
        {
            m_agent.EndInteraction(this, m_agent);
            m_client.EndInteraction(this, m_client);

            m_completed = true;

            OnComplete();
        }

        protected virtual void OnComplete()
        {

        }

        public bool IsComplete()
        {
            return m_completed;
        }
    }

    public class InteractionManager : MonoBehaviour
    {
        private Dictionary<int, Interaction> m_interactions = new Dictionary<int, Interaction>();
        private int m_seedId = 1;

        public void Update()
        {
            // The keys are copied first because removing from a dictionary while enumerating it
            // throws.
            List<int> interactionIds = m_interactions.Keys.ToList();

            foreach (int interactionId in interactionIds)
            {
                Interaction interaction = m_interactions[interactionId];
                if (interaction.IsComplete())
                {
                    m_interactions.Remove(interactionId);
                }
            }
        }

        public int InitiateInteraction(CharacterController agent, CharacterController client)
        {
            Interaction interaction = BuildContextualInteraction(agent, client);
            m_interactions.Add(m_seedId, interaction);
            // Ids start at 1 and rise by one per call: the first call returns 1 and the next
            // returns 2.
            return m_seedId++;
        }

        public void InterruptInteraction(int id)
        {
            // An unknown id throws KeyNotFoundException.
            m_interactions[id].Interrupt();
            m_interactions.Remove(id);
        }

        private Interaction BuildContextualInteraction(CharacterController agent, CharacterController client)
        {
            if (agent is PlayerController && client.GetOccupation() == Occupation.Outlaw)
            {
                return new RecruitInteraction(agent, client);
            }
            return new DismissalInteraction(agent, client);
        }
    }
}
