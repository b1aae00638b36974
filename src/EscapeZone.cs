/*
 * Trigger zone that counts who has reached it. On entry, a character is added to m_friendly if it
 * is on the list given to AddEscapees. When that list is missing or empty, player-owned characters
 * are added instead. EscapedCount is that list's size, and leaving the trigger or dying removes
 * the character. One death handler per character is cached so the same delegate can be subscribed
 * on enter and unsubscribed on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DungeonArchitect.Utils;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Boomtown
{
    /// <summary>
    /// Area for characters to actually escape from the map
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class EscapeZone : MonoBehaviour
    {
        private List<Character> m_escapees;

        protected List<Character> m_friendly = new List<Character>();

        private Dictionary<Character, Action> m_deathHandlers = new Dictionary<Character, Action>();

        public int EscapedCount
        {
            get
            {
                return m_friendly.Count;
            }
        }

        public void AddEscapees(List<Character> escapees)
        {
            m_escapees = escapees;
        }

        private void OnTriggerEnter(Collider other)
        {
            var character = other.GetComponent<Character>();

            if (character != null)
            {
                Debug.Log(character.m_name.First + " entered " + gameObject.name);

                if (m_escapees != null && m_escapees.Count > 0)
                {
                    if (m_escapees.Contains(character))
                    {
                        m_friendly.Add(character);
                    }
                }
                else if (character.IsPlayerOwned())
                {
                    m_friendly.Add(character);
                }

                // A handler is subscribed for every character that enters, escapee or not. It is
                // reused on re-entry so that the -= on exit removes that same delegate.
                if (!m_deathHandlers.ContainsKey(character))
                {
                    m_deathHandlers[character] = () =>
                    {
                        ResidentDied(character);
                    };
                }

                character.OnDeath += m_deathHandlers[character];
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var character = other.GetComponent<Character>();

            if (character != null)
            {
                Debug.Log(character.m_name.First + " left " + gameObject.name);

                if (m_friendly.Contains(character))
                {
                    m_friendly.Remove(character);
                }

                character.OnDeath -= m_deathHandlers[character];
            }
        }

        private void ResidentDied(Character resident)
        {
            // Remove does nothing for a character that was never counted.
            m_friendly.Remove(resident);
        }
    }
}
