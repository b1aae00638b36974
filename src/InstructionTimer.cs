/*
 * At Start, gathers the Instruction components on this GameObject and has Game.Time start a timer
 * of m_duration that then calls Execute on each of them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Execute instructions after the specified duration has passed
    /// </summary>
    public class InstructionTimer : MonoBehaviour
    {
        private List<Instruction> m_instructions;
        [SerializeField] private float m_duration;

        private void Start()
        {
            // Captured once; instructions added later are not run.
            m_instructions = GetComponents<Instruction>().ToList();
            Game.Time.SetTimer(m_duration, 
                () => 
                {
                    m_instructions.ForEach(instruction => instruction.Execute());
                }, null, false);
        }
    }
}
