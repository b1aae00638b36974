/*
 * Sets up the banker's AI, which ignores any regimen the base controller could pick and always
 * returns a shared stand-only plan. At start it adds Survival, turns off shared threat memory and
 * sets threat recognition to 1 second.
 */
using System;

namespace Boomtown
{
    public class BankerController : AIController
    {
        public static PlanData Idle = new PlanData("Idle", Motivation.Type.None, 0, new string[]
        {
            "stand"
        });

        public BankerController() : base() { }

        protected override void Start()
        {
            base.Start();
            AddMotivation(Motivation.Type.Survival);
            Threat.SetSharedMemory(false);
            Threat.SetRecognitionSeconds(1f);
        }

        protected override PlanData FindRegimenPlan()
        {
            return BankerController.Idle;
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
