/*
 * Gives the merchant a Survival motivation with shared threat memory off, and makes it surrender
 * first. It returns the base controller's regimen plan unless that is null, in which case every
 * merchant shares one stand-only plan.
 */
using System;

namespace Boomtown
{
    public class MerchantController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "stand"
        });

        public MerchantController() : base() { }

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
                plan = MerchantController.Idle;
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
