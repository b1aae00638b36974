/*
 * Configures a sheriff as law, hostile to the player, with shared threat memory on and a Justice
 * motive. When the base controller offers no regimen, the sheriff idles for ten seconds.
 */
using System;

namespace Boomtown
{
    public class SheriffController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "idle 10 seconds"
        });

        public SheriffController() : base() { }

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
            // The fallback is the class's static Idle, so every sheriff returns the same PlanData
            // object.
            PlanData plan = base.FindRegimenPlan();
            if (plan == null)
            {
                plan = SheriffController.Idle;
            }
            return plan;
        }
    }
}
