/*
 * Each tick, Update calls GetResponse, which maps the worst threat level to a ranked Response and
 * keeps only the highest one seen since the last selection. A Fatal threat gives Eliminate and a
 * Dangerous threat gives Standoff; lower levels fall through to shot or body investigation, but
 * only for controllers that investigate. FindBestPlan turns the stored response into an ordered
 * plan list, picks the first that has not recently failed, and clears the response and trigger.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

namespace Boomtown
{
	public class Motivation_Justice : Motivation
	{
		public static PlanData Charge = new PlanData("Charge", Type.Justice, 5, new[] { Move_TargetWorstThreat.Name, Move_FollowTarget.Name, Move_ShootTarget.Name });
		public static PlanData CoverShoot = new PlanData("Cover Shoot", Type.Justice, 5, new[] { Move_TargetWorstThreat.Name, Move_ShootTarget.Name, Move_FindCover.Name });
		public static PlanData FindThreat = new PlanData("Find Threat", Type.Justice, 3, new[] { Move_FindThreat.Name });
		public static PlanData InvestigateShot = new PlanData("Investigate Shot", Type.Justice, 3, new string[] { Move_DrawWeapon.Name, Move_ScanShots.Name, "idle 5 seconds", Move_HolsterWeapon.Name });
		public static PlanData InvestigateBody = new PlanData("Investigate Body", Type.Justice, 2, new string[] { Move_DrawWeapon.Name, Move_ScanBody.Name, "idle 5 seconds", Move_HolsterWeapon.Name });
		public static PlanData Standoff = new PlanData("Standoff", Type.Justice, 4, new string[] { Move_TargetWorstThreat.Name });
		public static PlanData CoverStandoff = new PlanData("Cover Standoff", Type.Justice, 4, new string[] { Move_TargetWorstThreat.Name, Move_FindCover.Name });

		/// <summary>
		/// Declaration order is rank for the &lt; comparison in GetResponse, so Eliminate beats
		/// Standoff and Standoff beats any investigation.
		/// </summary>
		private enum Response
		{
			None,
			Stare,
			InvestigateBody,
			InvestigateShot,
			Standoff,
			Eliminate
		}

		private Response m_response;
		
		public Motivation_Justice(AIController controller) : base(Type.Justice, controller)
		{
		}

		public override void Update()
		{
			GetResponse();
		}

		private void GetResponse()
		{
			Response response = Response.None;

			ThreatLevel threatLevel = m_controller.Threat.GetWorstThreatLevel();
			// Exact equality is used, so only Fatal and Dangerous produce combat responses; any
			// other level can at most lead to an investigation.
			if (threatLevel == ThreatLevel.Fatal)
			{
				response = Response.Eliminate;
			}
			else if (threatLevel == ThreatLevel.Dangerous)
			{
				response = Response.Standoff;
			}
			else if (m_controller.Investigates)
			{
				if (m_controller.Threat.HasHeardShots())
				{
					response = Response.InvestigateShot;
				}
				else if (m_controller.Threat.SeenDeadBodies())
				{
					response = Response.InvestigateBody;
				}
			}

			// A weaker response this tick never lowers the stored one until FindBestPlan resets
			// it.
			if (m_response < response)
			{
				m_response = response;
			}

			m_triggered = m_response != Response.None;
		}
		
		public override PlanData FindBestPlan()
		{
			PlanData bestPlan = null;
			List<PlanData> plans = new List<PlanData>();
			if (m_response == Response.Eliminate)
			{
				// Rechecked because the threat may have changed since Eliminate was latched; if it
				// did, the list stays empty.
				if (m_controller.Threat.GetWorstThreatLevel() == ThreatLevel.Fatal)
				{
					Character worstThreat = m_controller.Threat.GetWorstThreat();
					// Without line of sight to the worst threat, the character searches for it
					// before any shooting plan is considered.
					if (!Game.CharacterVisibility.HasLOS(m_controller.GetCharacter(), worstThreat))
					{
						plans.Add(FindThreat);
					}
					else if (m_controller.GetWeapon().GetIdealSqrRange() < 25f)
					{
						plans.Add(Charge);
					}
					else
					{
						// Preference order: cover shooting, then charging, with searching for the
						// threat as the last fallback.
						plans.Add(CoverShoot);
						plans.Add(Charge);
						plans.Add(FindThreat);
					}
				}
				else
				{
					Game.Log(Game.DebugCategory.AI, m_controller,
						"Eliminate response called yet worst threat is not fatal.");
				}
			}
			else if (m_response == Response.Standoff)
			{
				// A standoff from cover is preferred; the plain standoff is used if that plan
				// recently failed.
				plans.Add(CoverStandoff);
				plans.Add(Standoff);
			}
			else if (m_response == Response.InvestigateShot)
			{
				plans.Add(InvestigateShot);
			}
			else if (m_response == Response.InvestigateBody)
			{
				plans.Add(InvestigateBody);
			}
			
			bestPlan = FirstNonRecentlyFailedPlan(plans);

			// Cleared so the next selection starts from None.
			m_response = Response.None;
			m_triggered = false;

			return bestPlan;
		}
	}
}
