/*
 * Draws the owner's weapon unless it is already drawn or being drawn, and completes within the
 * same Think call; an owner without an AIController leaves the move neither complete nor failed.
 */
using UnityEngine;
using Pathfinding;

namespace Boomtown
{
	public sealed class Move_DrawWeapon : Move
	{
		public static string Name = "draw weapon";

		public Move_DrawWeapon(Character owner) : base(owner)
		{
		}

		public static Move Create(Character owner)
		{
			return new Move_DrawWeapon(owner);
		}

		public override void Think()
		{
			if (m_owner.AIController != null)
			{
				Game.Log(Game.DebugCategory.AI, m_owner, "Drawing weapon");
				// Skipping the call keeps a draw that is already in progress from being started
				// again.
				if (!m_owner.AIController.IsWeaponDrawnOrBeingDrawn)
				{
					m_owner.DrawWeapon();
				}
				
				m_completed = true;
			}
		}
	}
}
