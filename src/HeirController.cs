/*
 * Configures an heir with shared threat memory on and the Survival motivation. It returns the base
 * controller's regimen plan or, when that is null, a shared stand-only plan.
 */
using System;

namespace Boomtown
{
    public class HeirController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "stand"
        });

        public HeirController() : base() { }

        protected override void Start()
        {
            base.Start();
            Threat.SetSharedMemory(true);
            AddMotivation(Motivation.Type.Survival);
        }

        protected override PlanData FindRegimenPlan()
        {
            PlanData plan = base.FindRegimenPlan();
            if (plan == null)
            {
                plan = HeirController.Idle;
            }
            return plan;
        }
    }
}
