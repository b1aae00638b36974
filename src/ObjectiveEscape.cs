/*
 * An objective that completes when every living player has reached the escape zone. Its text shows
 * the zone's escaped count against the number of living players.
 */
using UnityEngine;
using System;
using System.Linq;

using Random = UnityEngine.Random;

namespace Boomtown
{
	public class ObjectiveEscape : Objective
	{
		[SerializeField]
		private EscapeZone m_escapeZone;

		public override string UpdatedText
		{
			get
			{
				int playerCount = Game.PlayerInput.GetPlayers().Count(player => !player.IsDead);
				return m_escapeZone.EscapedCount + " out of " + playerCount + " members escaped";
			}
		}

		public override bool UpdateComplete()
		{
			int playerCount = Game.PlayerInput.GetPlayers().Count(player => !player.IsDead);
			// Requiring at least one living player stops an all-dead party (0 escaped == 0 living)
			// from counting as complete.
			return playerCount > 0 && m_escapeZone.EscapedCount == playerCount;
		}
	}
}
