using System;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TownsfolkScratch
    {
        public static void Dump(Session s, string title)
        {
            var w = new System.Text.StringBuilder();
            w.AppendLine("== " + title + " t=" + Boomtown.Game.Time.GetGameTime());
            foreach (var c in Database<Character>.Dump()) {
                var ai = c.AIController;
                string plan = ai == null || ai.CurrentPlan == null ? "-" : ai.CurrentPlan.Name + "/" + (ai.CurrentPlan.GetCurrentMove() == null ? "" : ai.CurrentPlan.GetCurrentMove().GetType().Name);
                w.AppendLine(string.Format("{0} pos={1} hp={2} dead={3} weapon={4} drawn={5} target={6} plan={7} threat={8}:{9} surr={10} flee={11} vis={12} sit={13}",
                    c.name, c.GetPosition(), c.GetHealth(), c.IsDead, c.Weapon == null ? "-" : c.Weapon.GetName(), c.IsWeaponDrawn, c.GetTarget() == null ? "-" : c.GetTarget().name,
                    plan, ai == null || ai.Threat == null ? "-" : ai.Threat.GetWorstThreatLevel().ToString(), ai == null || ai.Threat == null || ai.Threat.GetWorstThreat() == null ? "-" : ai.Threat.GetWorstThreat().name,
                    ai != null && ai.Surrendered, ai != null && ai.Fleeing, c.Visible, c.IsSitting));
            }
            foreach (var l in s.Log.Where(l => !l.Contains("entered MapBounds") && !l.Contains("Madame") && !l.Contains("patrol stop")).Distinct()) w.AppendLine("  log: " + l);
            s.Log.Clear();
            File.AppendAllText("/tmp/tfs/scratch.txt", w.ToString());
        }

        [Fact]
        public void Explore()
        {
            File.WriteAllText("/tmp/tfs/scratch.txt", "");
            using (var s = new Session(development: true)) {
                s.StartMission("Swift Silence");
                Boomtown.Game.TrainManager.GetTrain().AddCar(TrainCar.Type.Coal);
                s.Run("key Space", "key BackQuote", "gui Request Train");
                Boomtown.Game.Instance.ToggleDebug(Boomtown.Game.DebugCategory.AI);
                var sh = Database<Character>.Dump().First(c => c.name.StartsWith("Miner"));
                for (int i = 0; i < 50; i++) {
                    s.Run("wait 1");
                    var ai = sh.AIController;
                    var car = Boomtown.Game.TrainManager.GetFirstCoalCarWithCapacity();
                    File.AppendAllText("/tmp/tfs/scratch.txt", string.Format("f{0} sh={1} plan={2} st={3} stat={4} car={5} load={6} trainx={7}\n", i, sh.GetPosition(),
                        ai.CurrentPlan == null ? "-" : ai.CurrentPlan.Name + "/" + ai.CurrentPlan.GetCurrentMove().GetType().Name, Boomtown.Game.TrainManager.IsTrainStationed(), Boomtown.Game.TrainManager.GetStatus(),
                        car == null ? "-" : car.GetLoadTransform().position.ToString(), car == null ? -1 : car.GetAvailableCapacity(), Boomtown.Game.TrainManager.GetTrain().transform.position));
                }
                Dump(s, "end");
            }
        }
    }
}
