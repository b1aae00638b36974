/*
 * On Execute, gives the spawn weapon to the character of each controlled player whose m_players
 * flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Boomtown
{
	public class InstructionGiveSpawnWeapon : Instruction
	{
		[SerializeField]
		private bool[] m_players = new bool[Game.MaxPlayerControllers];

		public override void Execute()
		{
			Dictionary<int, PlayerController> controllers = Game.PlayerInput.GetControlled();
			// The loop uses i as the dictionary key, so it looks up keys 0 to Count-1.
			for (int i = 0; i < controllers.Count; ++i)
			{
				if (m_players[i])
				{
					controllers[i].GetCharacter().GiveSpawnWeapon();
				}
			}
		}
	}
}
