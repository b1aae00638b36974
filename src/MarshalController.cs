/*
 * Configures a marshal as law that is hostile to the player, shares threat memory and is driven by
 * Justice. Without a regimen from the base controller, it falls back to the Hunt plan, which draws
 * a weapon and then patrols.
 */
using System;

namespace Boomtown
{
    public class MarshalController : AIController
    {
        public static PlanData Hunt = new PlanData("Hunt", Motivation.Type.None, 0, new string[]
        {
            "draw weapon",
            "patrol"
        });

        public MarshalController() : base() { }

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
            PlanData plan = base.FindRegimenPlan();
            if (plan == null)
            {
                plan = MarshalController.Hunt;
            }
            return plan;
        }
    }
}
