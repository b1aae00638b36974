/*
 * On Execute, starts the objective timer UI with the configured title and time limit, passing null
 * as the third argument.
 */
using UnityEngine;

namespace Boomtown
{
	public class InstructionSetObjectiveTimer : Instruction
	{
		[SerializeField]
		private float m_timeLimit;

		[SerializeField]
		private string m_timerTitle;

		public override void Execute()
		{
			Game.UI.ObjectiveTimer.Set(m_timerTitle, m_timeLimit, null);
		}
	}
}
