using UnityEngine;
using Pathfinding;
using System.Collections.Generic;
using System.Linq;

namespace Boomtown
{
	/// <summary>
	/// Survival motivation: triggers above Curious and picks sheriff, refuge, flee or surrender
	/// plans.
	/// </summary>
	public class Motivation_Survival : Motivation
	{
		public static PlanData FindSheriff = new PlanData("Find Sheriff", Type.Survival, 100, new string[] { Move_TargetSheriff.Name, Move_GoToTarget.Name, Move_AlertTarget.Name, Move_WaitOnSurvival.Name });
		public static PlanData Flee = new PlanData("Flee", Type.Survival, 100, new string[] { Move_FleeDanger.Name, Move_WaitOnSurvival.Name });
		public static PlanData FindRefuge = new PlanData("Find Refuge", Type.Survival, 100, new string[] { Move_FindRefuge.Name, Move_WaitOnSurvival.Name });
		public static PlanData Surrender = new PlanData("Surrender", Type.Survival, 0, new string[] { Move_Surrender.Name });

		public Motivation_Survival(AIController controller) : base(Type.Survival, controller)
		{
		}

		public override void Update()
		{
			ThreatLevel level = m_controller.Threat.GetWorstThreatLevel();
			if (level > ThreatLevel.Curious)
			{
				m_triggered = true;
			}
			else
			{
				m_triggered = false;
			}
			
			// survival encounters often turn into justice.  If flowing towards a sheriff,
			// see if we've encountered another sheriff closer
			if (m_controller.CurrentPlan != null && m_controller.CurrentPlan.Name == FindSheriff.m_name)
			{
				var characters = Game.CharacterVisibility.WhoAreInLOS(m_controller.GetCharacter());
				if (characters.Count > 0)
				{
					// Dead characters and those without an AI controller are excluded before
					// picking a lawman.
					var sheriffs = characters.Where(character => character.AIController != null && !character.IsDead && character.AIController.IsLaw());
					if (sheriffs.Count() > 0)
					{
						Character closestSheriff = null;
						float closestSqrDist = float.PositiveInfinity;

						Vector3 ourPos = m_controller.GetPosition();
						foreach (var sheriff in sheriffs)
						{
							float sqrDist = Vector3.SqrMagnitude(sheriff.GetPosition() - ourPos);
							if (sqrDist < closestSqrDist)
							{
								closestSheriff = sheriff;
								closestSqrDist = sqrDist;
							}
						}

						// compare to current target
						var currentTarget = m_controller.GetTarget();
						// A target cleared on the way (fallen or lost from sight) counts as
						// infinitely far.
						float sqrDistToCurrentTarget = currentTarget != null ? Vector3.SqrMagnitude(currentTarget.GetPosition() - ourPos) : float.PositiveInfinity;
						// Retargets only when the visible lawman is strictly closer and not
						// already the target.
						if (closestSqrDist < sqrDistToCurrentTarget && closestSheriff != currentTarget)
						{
							m_controller.SetTarget(closestSheriff);
						}
					}
				}
			}
		}

		public override PlanData FindBestPlan()
		{
			PlanData bestPlan = null;
			List<PlanData> plans = new List<PlanData>();

			// if fatal, we don't surrender first
			var surrenderFirst = m_controller.SurrendersFirst;

			// Characters who surrender first still skip it under a Fatal threat and try the other
			// plans before it.
			if (surrenderFirst && m_controller.Threat.GetWorstThreatLevel() != ThreatLevel.Fatal)
			{
				plans.Add(Surrender);
			}

			plans.Add(FindSheriff);
			plans.Add(FindRefuge);
			plans.Add(Flee);

			// Otherwise, or under a Fatal threat, surrender is the last resort after every escape
			// plan has recently failed.
			if (!plans.Contains(Surrender))
			{
				plans.Add(Surrender);
			}

			bestPlan = FirstNonRecentlyFailedPlan(plans);
			m_triggered = false;

			return bestPlan;
		}
	}
}
