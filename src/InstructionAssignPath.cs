/*
 * Appends the positions of a list of scene points, in order, to a spawned character's follow path.
 */
using UnityEngine;
namespace Boomtown
{
    public class InstructionAssignPath : Instruction
    {
        [SerializeField]
        private GameObject[] m_followPath;
        [SerializeField]
        private CharacterSpawn m_targetSpawn;
        [SerializeField]
        private bool m_force;
        private Character m_target;
        private void Awake()
        {
            m_targetSpawn.OnSpawn += (Character target) =>
            {
                m_target = target;
            };
        }
        public override void Execute()
        {
            // Does nothing before the spawn, or for a character without an AI controller.
            if (m_target == null || m_target.AIController == null)
                return;
            foreach (GameObject point in m_followPath)
            {
                m_target.AIController.AddFollowPathNode(point.transform.position);
                // With m_force set, the plan is cleared and following is stopped after each node
                // is added, not once after the loop.
                if (m_force)
                {
                    m_target.AIController.ClearPlan();
                    m_target.AIController.StopFollowing();
                }
            }
        }
    }
}
