/*
 * Collects characters from the listed spawns as they appear. On Execute, sends each one to the
 * nearest cover node in its range and marks its AI as stubborn.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Boomtown
{
	public class InstructionTakeCover : Instruction
	{
		[SerializeField]
		private List<CharacterSpawn> m_otherTargetSpawns = new List<CharacterSpawn>();
		private List<Character> m_otherTargets = new List<Character>();

		private void Awake()
		{
			foreach (CharacterSpawn spawn in m_otherTargetSpawns)
			{
				spawn.OnSpawn += delegate(Character target)
				{
					m_otherTargets.Add(target);
				};
			}
		}

		public override void Execute()
		{
			foreach (Character character in m_otherTargets)
			{
				// TakeCover uses AIController without a null check, so each collected character is
				// expected to have one.
				TakeCover(character);
			}
		}

		/// <summary>
		/// Among the cover nodes in range, picks the one whose use position is closest to the
		/// target. Squared distances give the same order as real distances without a square root.
		/// Example: use positions 3 and 4 units away give 9 and 16, so the first node wins.
		/// </summary>
		private void TakeCover(Character target)
		{
			List<CoverNode> coverInRange = CoverDatabase.FindCoverInRange(target);
			if (coverInRange.Count > 0)
			{
				float minSqrDistance = float.PositiveInfinity;
				CoverNode selectedCover = null;
				foreach (CoverNode cover in coverInRange)
				{
					Vector3 usePosition = cover.GetUsePosition();
					float sqrDistance = (usePosition - target.GetPosition()).sqrMagnitude;
					if (sqrDistance < minSqrDistance)
					{
						minSqrDistance = sqrDistance;
						selectedCover = cover;
					}
				}

				// If every squared distance is infinite or NaN, none beats the starting infinity
				// and no node is chosen.
				if (selectedCover != null)
				{
					target.AIController.MoveToCover(selectedCover, null);
					target.AIController.Stubborn = true;
				}
			}
		}
	}
}
