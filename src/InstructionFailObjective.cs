/*
 * Fails one assigned objective each time it is executed.
 */
using UnityEngine;
namespace Boomtown
{
    public class InstructionFailObjective : Instruction
    {
        [SerializeField]
        private Objective m_objective;
        public override void Execute()
        {
            m_objective.Fail();
        }
    }
}
