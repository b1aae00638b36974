/*
 * Gives some moves a gating test, keyed by move name, that is run against a character before the
 * move is used.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

namespace Boomtown
{
	public static class MovePreconditions
	{
		private delegate bool Precondition(Character owner);
		private static Dictionary<string, Precondition> m_preconditions = new Dictionary<string, Precondition>
		{
			{ Move_FindCover.Name, Move_FindCover.Precondition },
			{ Move_TargetSheriff.Name, Move_TargetSheriff.Precondition },
			{ Move_FollowPath.Name, Move_FollowPath.Precondition },
			{ Move_TargetWorstThreat.Name, Move_TargetWorstThreat.Precondition },
		};

		/// <summary>
		/// A move with no registered precondition passes: "draw weapon" returns true, while "find
		/// cover" runs Move_FindCover.Precondition for the owner.
		/// </summary>
		public static bool Check(string move, Character owner)
		{
			return !m_preconditions.ContainsKey(move) || m_preconditions[move](owner);
		}
	}
}
