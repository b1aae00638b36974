/*
 * On Execute, locks or unlocks (by m_lock) every door that the door database finds near this
 * object's position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Boomtown
{
	public class InstructionLockDoor : Instruction
	{
		[SerializeField]
		private bool m_lock;

		public override void Execute()
		{
			List<Door> doors = DoorDatabase.FindDoorNearby(transform.position);
			doors.ForEach(door => door.SetLocked(m_lock)); 
		}
	}
}
