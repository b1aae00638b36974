/*
 * When executed, puts the spawned target under player control if it exists and is alive. The
 * target is added to player input and its controller is switched to player mode.
 */
using UnityEngine;

namespace Boomtown
{
	public class InstructionPossess : Instruction
	{
		[SerializeField]
		private CharacterSpawn m_targetSpawn;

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
			if (m_target != null && !m_target.IsDead)
			{
				Game.PlayerInput.AddCharacter(m_target, true);
				m_target.Controller.SetPlayer();
			}
		}
	}
}
