/*
 * Runs its child instructions in array order on the first Execute only, and later calls do
 * nothing.
 */
using UnityEngine;
namespace Boomtown
{
    public class InstructionExecuteOnce : Instruction
    {
        [SerializeField]
        private Instruction[] m_instructions;
        private bool m_executed;
        public override void Execute()
        {
            if (m_executed)
                return;
            foreach (Instruction instruction in m_instructions)
            {
                instruction.Execute();
            }
            // This is set after the children have run, so a child that throws leaves it unset.
            m_executed = true;
        }
    }
}
