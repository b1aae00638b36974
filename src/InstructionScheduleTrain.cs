/*
 * On Execute, either teleports the train at once or schedules the next train after m_time. Either
 * way, it then sets the color of the train the manager returns.
 */
using UnityEngine;

namespace Boomtown
{
	public class InstructionScheduleTrain : Instruction
	{
		[SerializeField]
		private float m_time;

		[SerializeField]
		private bool m_teleport;

		[SerializeField]
		private TrainColor m_trainColor;

		public override void Execute()
		{
			if (m_teleport)
			{
				Game.TrainManager.TeleportTrain();
			}
			else
			{
				Game.TrainManager.ScheduleNextTrain(m_time);
			}

			Train train = Game.TrainManager.GetTrain();
			train.SetColor(m_trainColor);
		}
	}
}
