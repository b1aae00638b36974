/*
 * Trigger around the playable map that tracks the non-player characters inside it. When one leaves
 * through the trigger it is marked HasEscaped unless it is dead, and it is dropped from m_NPCs on
 * exit or on death. One death delegate per character is cached so the subscription added on enter
 * can be removed on exit.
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
    public class MapBounds : MonoBehaviour
    {
        protected List<Character> m_NPCs = new List<Character>();

        private Dictionary<Character, Action> m_deathHandlers = new Dictionary<Character, Action>();

        private void OnTriggerEnter(Collider other)
        {
            var character = other.GetComponent<Character>();

            if (character != null)
            {
                Debug.Log(character.m_name.First + " entered " + gameObject.name);

                // Player-owned characters still get a death handler below, but they are never
                // listed or marked.
                if (!character.IsPlayerOwned())
                {
                    m_NPCs.Add(character);
                }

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

                if (!character.IsPlayerOwned())
                {
                    // A character that is dead when it leaves gets HasEscaped set to false,
                    // overwriting any earlier true.
                    character.HasEscaped = !character.IsDead;
                    m_NPCs.Remove(character);
                }

                character.OnDeath -= m_deathHandlers[character];
            }
        }

        private void ResidentDied(Character resident)
        {
            m_NPCs.Remove(resident);
        }
    }
}
