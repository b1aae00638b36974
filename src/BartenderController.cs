/*
 * Configures a defensive bartender that always counts as hostile to the player and keeps its own
 * threat memory. It always stands idle instead of asking the base controller for a regimen.
 */
using System;

namespace Boomtown
{
    public class BartenderController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "stand"
        });

        public BartenderController() : base() { }

        protected override void Start()
        {
            base.Start();
            AddMotivation(Motivation.Type.Defensive);
            Threat.SetSharedMemory(false);
        }

        public override bool IsHostileToPlayer()
        {
            return true;
        }

        protected override PlanData FindRegimenPlan()
        {
            return BartenderController.Idle;
        }
    }
}
