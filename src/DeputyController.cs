/*
 * Configures a deputy as law: hostile to the player, with shared threat memory switched on, and
 * driven by Justice. It idles for ten seconds whenever the base controller supplies no regimen
 * plan.
 */
using System;

namespace Boomtown
{
    public class DeputyController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "idle 10 seconds"
        });

        public DeputyController() : base() { }

        protected override void Start()
        {
            base.Start();
            Threat.SetSharedMemory(true);
            AddMotivation(Motivation.Type.Justice);
        }

        public override bool IsHostileToPlayer()
        {
            return true;
        }

        public override bool IsLaw()
        {
            return true;
        }

        protected override PlanData FindRegimenPlan()
        {
            // Null from the base means no regimen applies, and the static Idle is returned
            // instead, the same object for every deputy.
            PlanData plan = base.FindRegimenPlan();
            if (plan == null)
            {
                plan = DeputyController.Idle;
            }
            return plan;
        }
    }
}
