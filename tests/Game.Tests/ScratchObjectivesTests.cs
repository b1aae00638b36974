using System;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScratchObjectivesTests
    {
        readonly ITestOutputHelper m_out;
        public ScratchObjectivesTests(ITestOutputHelper o) { m_out = o; }

        [Theory]
        [InlineData("heist")]
        public void RunScript(string script)
        {
            if (Directory.Exists("/tmp/objectives-data2")) Directory.Delete("/tmp/objectives-data2", true);
            Directory.CreateDirectory("/tmp/objectives-data2");
            File.Copy("/tmp/objectives-save/Black Hats.sav", "/tmp/objectives-data2/Black Hats.sav");
            using (var s = new Session(dataPath: "/tmp/objectives-data2")) {
                foreach (var line in File.ReadAllLines("/tmp/objectives/" + script + ".txt")) {
                    if (line.StartsWith("#") || line.Trim() == "" || line == "quit") continue;
                    int before = s.Log.Count;
                    s.Run(line);
                    foreach (var l in s.Log.Skip(before).Where(l => !l.Contains("MapBounds") && !l.StartsWith("Load") && !l.Contains("spawn "))) m_out.WriteLine("   " + l.Split('\n')[0]);
                    var mission = UnityEngine.Object.FindObjectOfType<Mission>();
                    if (mission == null || mission.Objectives == null) { m_out.WriteLine("> " + line); continue; }
                    string players = string.Join(" ", Boomtown.Game.PlayerInput.GetPlayers().Select(p => p.m_name.First + "@" + p.GetPosition() + "$" + p.GetMoney() + (p.IsDead ? "dead" : "")));
                    string objs = string.Join(" | ", mission.Objectives.Select(o => o.Description + (o.IsLocked() ? " [locked]" : "") + (o.IsComplete() ? " [done]" : "") + (o.IsFailed() ? " [failed]" : "") + " '" + o.UpdatedText + "'"));
                    string banner = Host.Build.Get<UnityEngine.UI.Text>(Boomtown.Game.UI.ObjectiveBanner, "m_title").text + ": " + Host.Build.Get<UnityEngine.UI.Text>(Boomtown.Game.UI.ObjectiveBanner, "m_body").text;
                    m_out.WriteLine("> " + line + "   => " + objs + " || " + string.Join(",", mission.Conditions.Select(c => c.GetType().Name + (c.HasFailed() ? "[failed]" : ""))) + " || banner " + banner + " || " + players + " t=" + Boomtown.Game.Time.GetGameTime().ToString("0.0"));
                    foreach (var a in UnityEngine.Object.FindObjectsOfType<Area>().Where(a => a.Security > 0 || Host.Build.Get<System.Collections.Generic.List<Character>>(a, "m_friendly").Count > 0)) m_out.WriteLine("     area " + a.name + " sec " + a.Security + " friendly " + string.Join(",", Host.Build.Get<System.Collections.Generic.List<Character>>(a, "m_friendly").Select(c => c.name + ":" + c.IsWeaponDrawn)) + " law " + string.Join(",", Host.Build.Get<System.Collections.Generic.List<Character>>(a, "m_lawmen").Select(c => c.name)) + " host " + string.Join(",", Host.Build.Get<System.Collections.Generic.List<Character>>(a, "m_hostile").Select(c => c.name)));
                    foreach (var p in Boomtown.Game.PlayerInput.GetPlayers()) m_out.WriteLine("     dest " + Host.Build.Get<Boomtown.Pathfinding>(p, "m_pathfinding").destination + " hp " + p.GetHealth());
                }
            }
        }
    }
}
