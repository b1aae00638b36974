/*
 * Each tick, Update calls GetResponse, which reads the controller's threat state and raises a
 * stored Response. The stored response can only go up between plan selections. FindBestPlan turns
 * the stored response into an ordered list of candidate plans and takes the first one that has not
 * recently failed. It then clears the response and the trigger flag, so the next selection starts
 * from None. m_random is drawn once per instance, so a given character always makes the same
 * choice between investigating shots and taking cover.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

namespace Boomtown
{
	public class Motivation_Infamy : Motivation
	{
		public static PlanData Charge = new PlanData("Charge", Type.Infamy, 5, new string[3] { "target worst threat", "follow target", "shoot target" });
		public static PlanData CoverShoot = new PlanData("Cover Shoot", Type.Infamy, 5, new string[3] { "target worst threat", "shoot target", "find cover" });
		public static PlanData InvestigateShot = new PlanData("Investigate Shot", Type.Infamy, 3, new string[4] { "draw weapon", "scan shots", "idle 5 seconds", "holster weapon" });
		public static PlanData InvestigateBody = new PlanData("Investigate Body", Type.Infamy, 2, new string[4] { "draw weapon", "scan body", "idle 5 seconds", "holster weapon" });
		public static PlanData TakeCover = new PlanData("Take Cover", Type.Infamy, 1, new string[1] { "find cover" });

		/// <summary>
		/// Although declared here, this plan carries the Survival type; it is chosen when an
		/// Eliminate response finds the character without a weapon.
		/// </summary>
		public static PlanData Flee = new PlanData("Flee", Type.Survival, 100, new string[2] { "flee danger", "wait on survival" });

		/// <summary>
		/// Members are compared with &lt; in GetResponse, so declaration order is rank: a later
		/// member replaces an earlier one, and Eliminate outranks both investigations.
		/// </summary>
		protected enum Response
		{
			None,
			InvestigateBody,
			InvestigateShot,
			Eliminate
		}

		protected Response m_response;

		private float m_random;
		/// <summary>
		/// Any worst threat at or above this level produces Eliminate instead of an investigation.
		/// </summary>
		private ThreatLevel m_minRespondThreat = ThreatLevel.Dangerous;

		/// <summary>
		/// Compared with m_random, a value in [0,1]: an instance with 0.3 investigates shots, while
		/// one with 0.7 takes cover.
		/// </summary>
		private const float INVESTIGATE_THRESHOLD = 0.4f;

		public Motivation_Infamy(AIController controller) : base(Type.Infamy, controller)
		{
			m_random = Random.value;
		}

		public Motivation_Infamy(Type type, AIController controller) : base(type, controller)
		{
			m_random = Random.value;
		}

		public void SetMinRespondThreat(ThreatLevel level)
		{
			// The rejected value is logged and the previous level is kept.
			if (level == ThreatLevel.None)
			{
				Debug.LogWarning("Minimum Respond Threat Level cannot be Threat.None");
				return;
			}

			m_minRespondThreat = level;
		}

		public ThreatLevel GetMinRespondThreat()
		{
			return m_minRespondThreat;
		}
		
		public override void Update()
		{
			GetResponse();
		}

		protected virtual void GetResponse()
		{
			Response response = Response.None;

			ThreatLevel threatLevel = m_controller.Threat.GetWorstThreatLevel();
			// Threat takes precedence over investigating, and heard shots take precedence over
			// seen bodies; investigating happens only when the controller's Investigates flag
			// allows it.
			if (threatLevel >= m_minRespondThreat)
			{
				response = Response.Eliminate;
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

			// Escalate only: if InvestigateShot is stored and this tick yields None,
			// InvestigateShot stays until FindBestPlan clears it.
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
				// Rechecked because the threat may have dropped since Eliminate was latched; in
				// that case no plan is added and the list reaches FirstNonRecentlyFailedPlan
				// empty.
				if (m_controller.Threat.GetWorstThreatLevel() >= m_minRespondThreat)
				{
					if (m_controller.GetWeapon() == null)
					{
						plans.Add(Flee);
					}

					else if (m_controller.GetWeapon().GetIdealSqrRange() < 25f)
					{
						plans.Add(Charge);
					}
					else
					{
						// List order is preference: cover shooting first, with Charge as the
						// fallback when CoverShoot has recently failed.
						plans.Add(CoverShoot);
						plans.Add(Charge);
					}
				}
				else
				{
					Game.Log(Game.DebugCategory.AI, m_controller,
						"Eliminate response called yet worst threat is not min elim threat level.");
				}
			}
			else if (m_response == Response.InvestigateShot)
			{
				// The per-instance draw makes the choice fixed for each character rather than
				// rerolled on every selection.
				if (m_random < INVESTIGATE_THRESHOLD)
				{
					plans.Add(InvestigateShot);
				}
				else
				{
					plans.Add(TakeCover);
				}
			}
			else if (m_response == Response.InvestigateBody)
			{
				plans.Add(InvestigateBody);
			}
			
			bestPlan = FirstNonRecentlyFailedPlan(plans);

			// Reset so the next selection reflects only responses raised after this one.
			m_response = Response.None;
			m_triggered = false;

			return bestPlan;
		}
	}
}
