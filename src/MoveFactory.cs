/*
 * Resolves a move name string to a new Move instance for a given character through a static lookup
 * table of constructor delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
	public static class MoveFactory
	{
		/// <summary>
		/// Keys are each move's static Name. A collection initializer adds entries with
		/// Dictionary.Add, so two moves sharing a name would throw when this class is first
		/// initialized.
		/// </summary>
		private static Dictionary<string, Func<Character, Move>> m_factory = new Dictionary<string, Func<Character, Move>>
		{
			// Coal Mine
			{ Move_FindMine.Name, Move_FindMine.Create },
			{ Move_MineCoal.Name, Move_MineCoal.Create },
			// Depot
			{ Move_DeliverCoal.Name, Move_DeliverCoal.Create },
			// Power Station
			{ Move_FindCoal.Name, Move_FindCoal.Create },
			{ Move_LoadCoal.Name, Move_LoadCoal.Create },
			// Water Tower
			{ Move_CollectWater.Name, Move_CollectWater.Create },
			// Crops
			{ Move_WaterCrops.Name, Move_WaterCrops.Create },

			{ Move_FleeDanger.Name, Move_FleeDanger.Create },
			{ Move_FindRefuge.Name, Move_FindRefuge.Create },
			{ Move_WaitOnSurvival.Name, Move_WaitOnSurvival.Create },

			{ Move_Surrender.Name, Move_Surrender.Create },

			{ Move_Patrol.Name, Move_Patrol.Create },
			{ Move_TargetWorstThreat.Name, Move_TargetWorstThreat.Create },
			{ Move_FollowTarget.Name, Move_FollowTarget.Create },
			{ Move_ShootTarget.Name, Move_ShootTarget.Create },

			{ Move_ScanShots.Name, Move_ScanShots.Create },
			{ Move_DrawWeapon.Name, Move_DrawWeapon.Create },
			{ Move_HolsterWeapon.Name, Move_HolsterWeapon.Create },
			{ Move_ScanBody.Name, Move_ScanBody.Create },
			{ Move_KeepEyeOnThreat.Name, Move_KeepEyeOnThreat.Create },
			{ Move_FindCover.Name, Move_FindCover.Create },

			{ Move_TargetSheriff.Name, Move_TargetSheriff.Create },
			{ Move_GoToTarget.Name, Move_GoToTarget.Create },
			{ Move_AlertTarget.Name, Move_AlertTarget.Create },
			{ Move_FindThreat.Name, Move_FindThreat.Create },
			{ Move_FollowPath.Name, Move_FollowPath.Create },

			{ "idle 5 seconds", (owner) => Move_Idle.Create(owner, 5, false) },
			{ "idle 10 seconds", (owner) => Move_Idle.Create(owner, 10, false) },
			{ "stand", (owner) => Move_Idle.Create(owner, 5, true) },
		};

		/// <summary>
		/// An unregistered name throws KeyNotFoundException from the indexer. Each call builds a
		/// fresh move, so characters never share move state.
		/// </summary>
		public static Move Create(string move, Character owner)
		{
			return m_factory[move].Invoke(owner);
		}
	}
}
