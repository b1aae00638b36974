/*
 * Drives a farmer that turns off shared threat memory and adds Survival. When the base controller
 * finds nothing, it falls back to the two-step watering plan, whose step "water crops" matches
 * Move_WaterCrops.Name.
 */
using System;

namespace Boomtown
{
    public class FarmerController : AIController
    {
        public static PlanData WaterCrops = new PlanData("Water Crops", Motivation.Type.None, 0, new string[]
        {
            "collect water",
            "water crops"
        });

        public FarmerController() : base() { }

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
                plan = FarmerController.WaterCrops;
            }
            return plan;
        }
    }
}
