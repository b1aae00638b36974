/*
 * A money objective that completes once the players together hold at least m_dollars. On Start it
 * links itself to the bank and, if given a positive override, replaces the bank's reward.
 */
using UnityEngine;
using System;
using System.Linq;

using Random = UnityEngine.Random;

namespace Boomtown
{
	public class ObjectiveRob : Objective
	{
		private int m_current;

		[SerializeField]
		private Bank m_bank;

		[SerializeField]
		private int m_dollars;

		[SerializeField]
		private int m_overrideReward;

		private void Start()
		{
			if (m_bank != null)
			{
				m_bank.SetObjective(this);
				// A value of zero or below leaves the bank's own reward unchanged.
				if (m_overrideReward > 0)
				{
					m_bank.SetReward(m_overrideReward);
				}
			}
		}

		/// <summary>
		/// Completion is recomputed from the players' current money each time, so it can fall back
		/// below the target.
		/// </summary>
		public override bool IsReversible()
		{
			return true;
		}

		public override string UpdatedText
		{
			get 
			{
				return "$" + GetCurrentRobbed() + " / $" + m_dollars + " taken";
			}
		}

		private int GetCurrentRobbed()
		{
			return Game.PlayerInput.GetPlayers().Sum(player => player.GetMoney());
		}

		public override bool UpdateComplete()
		{
			// Computes the same sum as GetCurrentRobbed. Example: players holding $300 and $250
			// against a $500 target complete the objective.
			int currentRobbed = Game.PlayerInput.GetPlayers().Sum(player => player.GetMoney());
			return (currentRobbed >= m_dollars);
		}
	}
}
