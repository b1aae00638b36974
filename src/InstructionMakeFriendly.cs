/*
 * Collects the characters from the listed spawns as each one spawns. On Execute, sets each
 * collected character's controller to friendly and clears its objective flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Boomtown
{
	public class InstructionMakeFriendly : Instruction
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
					// The character is appended each time a spawn fires, so the list grows with
					// every spawn event.
					m_otherTargets.Add(target);
				};
			}
		}

		public override void Execute()
		{
			foreach (Character character in m_otherTargets)
			{
				character.Controller.SetFriendly();
				character.SetObjective(false);
			}
		}
	}
}
