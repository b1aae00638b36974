using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Infamy behaviour that reacts only to fatal threats.
    /// </summary>
    public class Motivation_Defensive : Motivation_Infamy
    {
        public Motivation_Defensive(AIController controller) : base(Type.Defensive, controller)
        {
            SetMinRespondThreat(ThreatLevel.Fatal);
        }

        public override PlanData FindBestPlan()
        {
            PlanData defenseResponse = null;
            // Cover-and-shoot only when told to eliminate, the worst threat is in line of sight
            // and the plan can run and has not just failed. Otherwise there is no plan.
            if (m_response == Response.Eliminate)
            {
                Character worstThreat = m_controller.Threat.GetWorstThreat();
                if (Game.CharacterVisibility.HasLOS(m_controller.GetCharacter(), worstThreat))
                {
                    defenseResponse = FirstNonRecentlyFailedPlan(new List<PlanData> { CoverShoot });
                }
            }

            // Every evaluation consumes the trigger and the response, whether or not a plan is
            // returned.
            m_triggered = false;
            m_response = Response.None;
            return defenseResponse;
        }
    }
}
