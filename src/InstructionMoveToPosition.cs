/*
 * On Execute, orders the character from the configured spawn to move to m_transform's position.
 * With m_force set, its current plan and follow target are cleared first.
 */
using UnityEngine;

namespace Boomtown
{
	public class InstructionMoveToPosition : Instruction
	{
		[SerializeField]
		private Transform m_transform;

		[SerializeField]
		private CharacterSpawn m_targetSpawn;

		[SerializeField]
		private bool m_force;

		private Character m_target = null;

		private void Awake()
		{
			m_targetSpawn.OnSpawn += delegate(Character target)
			{
				m_target = target;
			};
		}

		public override void Execute()
		{
			// Does nothing before the target has spawned, or if the target has no AI controller.
			if (m_target == null || m_target.AIController == null)
			{
				return;
			}

			if (m_force)
			{
				// Clearing the plan and stopping the follow both happen before the move order is
				// issued.
				m_target.AIController.ClearPlan();
				m_target.AIController.StopFollowing();
			}

			m_target.AIController.MoveTo(m_transform.position, null, null);
		}
	}
}
