/*
 * Sets up the apothecary's AI. At start it turns off shared threat memory and adds the Survival
 * motivation. It reports that it surrenders first, and it falls back to a shared stand-only plan
 * when the base controller picks no regimen.
 */
using System;

namespace Boomtown
{
    public class ApothecaryController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "stand"
        });

        public ApothecaryController() : base() { }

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
                plan = ApothecaryController.Idle;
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
