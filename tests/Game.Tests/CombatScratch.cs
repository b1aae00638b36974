using System;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CombatScratch
    {
        static void Dump(Session s, string title)
        {
            var w = new System.Text.StringBuilder();
            w.AppendLine("== " + title + " t=" + Boomtown.Game.Time.GetGameTime());
            foreach (var c in Database<Character>.Dump()) {
                w.AppendLine(string.Format("{0} {1} pos={2} hp={3}/{4} dead={5} owned={6} hostile={7} weapon={8} drawn={9} target={10} ammo={11} acc={12} perks={13} ctrl={14}",
                    c.name, c.m_name.GetFullName(), c.GetPosition(), c.GetHealth(), c.GetMaxHealth(), c.IsDead, c.IsPlayerOwned(), c.IsHostileToPlayer(),
                    c.Weapon == null ? "-" : c.Weapon.GetName(), c.IsWeaponDrawn, c.GetTarget() == null ? "-" : c.GetTarget().name,
                    c.Weapon == null ? -1 : c.Weapon.GetAmmo(), c.m_accuracy, string.Join(",", c.Perks.Select(p => p.GetName())), c.Controller == null ? "-" : c.Controller.GetType().Name));
            }
            foreach (var l in s.Log.Where(l => !l.Contains("entered MapBounds"))) w.AppendLine("  log: " + l);
            s.Log.Clear();
            File.AppendAllText("/tmp/combat/scratch.txt", w.ToString());
        }

        static void Say(string t) { File.AppendAllText("/tmp/combat/scratch.txt", t + "\n"); }

        static Character Npc(Occupation o) { return Database<Character>.Dump().First(c => c.m_occupation == o && !c.IsPlayerOwned()); }
        [Fact]
        public void Explore()
        {
            File.WriteAllText("/tmp/combat/scratch.txt", "");
            using (var s = new Session()) {
                UnityEngine.Random.InitState(5);
                s.StartMission("Rivalry Shootout", 2, 4, 1000, new[] { "Dual Wield", "Speed Load", "Fast Secure" }, new[] { "Penetration", "Ricochet", "Perceptive" });
                var p0 = Boomtown.Game.PlayerInput.GetControlled()[0].GetCharacter();
                var p1 = Boomtown.Game.PlayerInput.GetControlled()[1].GetCharacter();
                p0.transform.position = new Vector3(21, 0, 21);
                p1.transform.position = new Vector3(12, 0, 20);
                var bart = Npc(Occupation.Bartender);
                var banker = Npc(Occupation.Banker);
                var glass = Host.Program.FindObject("BankWindow").GetComponent<Cover>().GetWindow();
                var bottles = Host.Program.FindObject("SaloonBottles").GetComponent<Breakable>();
                s.Run("key Alpha1", "mouseworld 21 0 28", "button Primary", "key Alpha2", "mouseworld 9 0 28", "button Primary", "key Alpha1", "keydown LeftControl", "key Alpha2", "keyup LeftControl", "click Draw", "key Space");
                var proxy = (ProxyWeapon)p0.Weapon;
                for (int i = 0; i < 300; i++) {
                    s.Run("frames 1");
                    if (i % 15 == 0) Say(string.Format("t={0:F2} p0 ammo L{1} R{2} rel {3} bart {4} p1 ammo {5} banker {6} glass {7} bottles {8} p0t {9} p1t {10}", Boomtown.Game.Time.GetGameTime(), proxy.LeftWeapon.GetAmmo(), proxy.RightWeapon.GetAmmo(), p0.IsReloading, bart.GetHealth(), p1.GetAmmo(), banker.GetHealth(), glass.IsBroken(), bottles.IsBroken(), p0.GetTarget() == null ? "-" : p0.GetTarget().name, p1.GetTarget() == null ? "-" : p1.GetTarget().name));
                }
                Say("windows " + Boomtown.Game.Stats.GameStats.m_windowsBroken);
                Dump(s, "end");
            }
        }
    }
}
