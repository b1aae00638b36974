using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Runs all instructions attached to game object if the player
    /// collides or intersects with this object
    /// </summary>
    public class InstructionTrigger : MonoBehaviour
    {
        private List<Instruction> m_instructions;
        private bool m_triggered = false;

        private void Start()
        {
            m_instructions = GetComponents<Instruction>().ToList();
        }
        
        /// <summary>
        /// Needs a trigger collider, and a Rigidbody on one side, for Unity to call this.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if(m_triggered)
            {
                return;
            }

            var character = other.GetComponent<Character>();
            // Only player-owned characters set it off, and it fires once; other colliders leave it
            // armed.
            if(character != null && character.IsPlayerOwned())
            {
                m_instructions.ForEach(instruction => instruction.Execute());
                m_triggered = true;
            }     
        }
    }
}
