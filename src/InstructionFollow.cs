/*
 * Makes one spawned character follow another at a set distance, waiting for both spawns if needed
 * and acting only once.
 */
using System.Linq;
using UnityEngine;
namespace Boomtown
{
    public class InstructionFollow : Instruction
    {
        [SerializeField]
        private CharacterSpawn m_followerSpawn;
        [SerializeField]
        private CharacterSpawn m_targetSpawn;
        private Character m_follower;
        private Character m_target;
        private bool m_executed;
        [SerializeField]
        private float m_followDistance = 5.0f;
        private void Awake()
        {
            m_followerSpawn.OnSpawn += (Character follower) =>
            {
                m_follower = follower;
            };
            m_targetSpawn.OnSpawn += (Character target) =>
            {
                m_target = target;
            };
        }
        public override void Execute()
        {
            TryExecute(null);
        }
        /// <summary>
        /// The spawn argument is ignored. This method is also used as the spawn handler, so it
        /// retries whenever either spawn fires.
        /// </summary>
        private void TryExecute(Character dummy)
        {
            if (m_executed)
                return;
            if (m_follower == null || m_target == null)
            {
                // These are subscribed on every early call, and once m_executed is set any later
                // invocation returns at once. Awake's handlers were added first, so with the
                // default event order the reference is stored before this retry runs.
                m_followerSpawn.OnSpawn += TryExecute;
                m_targetSpawn.OnSpawn += TryExecute;
                return;
            }
            if (m_follower.AIController == null)
                return;
            m_follower.AIController.SetFollowDistance(m_followDistance);
            m_follower.AIController.FollowTarget(m_target, null, true);
            m_executed = true;
            Game.Log(Game.DebugCategory.AI, this, m_follower.m_name.First + " starts following " + m_target.m_name.First);
        }
    }
}
