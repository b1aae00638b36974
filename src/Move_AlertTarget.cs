using UnityEngine;
using Pathfinding;

namespace Boomtown
{
	public sealed class Move_AlertTarget : Move
	{
		public static string Name = "alert target";
		
		private bool m_started;

		public Move_AlertTarget(Character owner) : base(owner)
		{
		}

		public static Move Create(Character owner)
		{
			return new Move_AlertTarget(owner);
		}

		public override void Think()
		{
			// The owner, its target and the target's controller all need an AI controller, or the
			// step fails.
			if (m_owner.AIController != null && m_owner.GetTarget() != null && m_owner.GetTarget().AIController != null)
			{
				// go through all the known threats of this ai and alert the target
				Game.Log(Game.DebugCategory.AI, m_owner, "Alerting target");

				var memory = m_owner.AIController.Threat.GetMemory();
				foreach (var entry in memory)
				{
					// Every remembered threat is raised through AdjustThreatLevel from Fatal before
					// being shared, so the alerted character treats it at full severity.
					entry.Value.ThreatLevel = entry.Key.AdjustThreatLevel(ThreatLevel.Fatal);
					m_owner.GetTarget().AIController.OnSharedAlerted(entry.Key, entry.Value);
				}
				
				m_completed = true;
			}
			else
			{
				m_failed = true;
			}
		}
	}
}
