/*
 * Chooses a miner's regimen from world state alone and never consults the base controller. Coal is
 * loaded only while a train is stationed and the depot holds coal; otherwise the miner finds a
 * mine, mines and delivers.
 */
using System;
using System.Linq;

namespace Boomtown
{
    public class MinerController : AIController
    {
        public static PlanData MineCoal = new PlanData("Mine Coal", Motivation.Type.None, 0, new string[]
        {
            "find mine",
            "mine coal",
            "deliver coal"
        });

        public static PlanData LoadCoal = new PlanData("Load Coal", Motivation.Type.None, 0, new string[]
        {
            "find coal",
            "load coal"
        });

        public MinerController() : base() { }

        protected override void Start()
        {
            base.Start();
            AddMotivation(Motivation.Type.Survival);
        }

        protected override PlanData FindRegimenPlan()
        {
            PlanData plan = null;
            // Example: a stationed train and 2 coal in the depot give LoadCoal. A stationed train
            // with 0 coal, or no train at all, gives MineCoal.
            if (Game.TrainManager.IsTrainStationed())
            {
                if (Game.ZoneManager.GetZone(ZoneType.Depot).FindItems(Item.Type.Coal).Count() == 0)
                {
                    plan = MinerController.MineCoal;
                }
                else
                {
                    plan = MinerController.LoadCoal;
                }
            }
            else
            {
                plan = MinerController.MineCoal;
            }
            return plan;
        }
    }
}
