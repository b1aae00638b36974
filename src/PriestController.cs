/*
 * Sets a priest up to surrender first, with Survival as its motive and shared threat memory off.
 * It returns the base controller's regimen plan or, when that is null, a shared stand-only plan.
 */
using System;

namespace Boomtown
{
    public class PriestController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "stand"
        });

        public PriestController() : base() { }

        protected override void Start()
        {
            base.Start();
            Threat.SetSharedMemory(false);
            AddMotivation(Motivation.Type.Survival);
        }

        protected override PlanData FindRegimenPlan()
        {
            PlanData plan = base.FindRegimenPlan();
            if (plan == null)
            {
                plan = PriestController.Idle;
            }
            return plan;
        }

        public override bool SurrendersFirst
        {
            get
            {
                return true;
            }
        }
    }
}
