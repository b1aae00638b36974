/*
 * Think sends the owner to the use position of the nearest windpump. Once the owner is within
 * interact range, Execute uses the pump and starts a 5-second timer. The timer gives the owner 3
 * water, releases the pump and marks the move complete, and OnComplete then has the owner hold
 * water.
 */
using UnityEngine;
using Pathfinding;

namespace Boomtown
{
	public sealed class Move_CollectWater : Move
	{
		public static string Name = "collect water";

		private Windpump m_windpump;

		/// <summary>
		/// Stops Execute from using the pump again on every call while the timer is pending.
		/// </summary>
		private bool m_inProgress = false;

		public Move_CollectWater(Character owner) : base(owner)
		{

		}

		public static Move Create(Character owner)
		{
			return new Move_CollectWater(owner);
		}

		public override void Think()
		{
			m_windpump = Game.UsableManager.GetClosestWindpump(m_owner.GetPosition());
			// With no windpump found the owner never moves, and the move neither completes nor
			// fails.
			if (m_windpump != null)
			{
				m_owner.Controller.MoveTo(m_windpump.GetUsePosition());
			}
		}

		public override bool Execute()
		{
			if (!m_completed && m_windpump != null && !m_inProgress && m_owner.IsWithinInteractRange(m_windpump.GetUsePosition()))
			{
				Game.Log(Game.DebugCategory.AI, m_owner, "Arrived at windpump");
				// If Use returns false, nothing changes and the attempt repeats on the next
				// Execute while in range.
				if (m_windpump.Use(m_owner))
				{
					m_inProgress = true;
					// Completion is set inside the timer callback, so Execute returns true on its
					// first call after the timer fires.
					Game.Time.SetTimer(5.0f, delegate ()
					{
						// take the water
						m_owner.TakeItem(new ResourceItem(Item.Type.Water, 3).GetID());
						m_windpump.Release(m_owner);
						m_completed = true;
					},
					null, false);
				}
			}

			return base.Execute();
		}

		public override void OnComplete()
		{
			m_owner.HoldItem(Item.Type.Water);
		}
	}
}
