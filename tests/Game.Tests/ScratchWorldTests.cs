using System;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScratchWorldTests
    {
        readonly ITestOutputHelper o;
        public ScratchWorldTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Rob()
        {
            using (var s = new Session(true)) {
                Boomtown.Game.Settings.m_edgeScrolling = false;
                s.StartMission("High Noon Heist", agents: 1);
                s.Run("key Space", "frames 2", "key Alpha1", "mouseworld 9 0 30", "buttondown Secondary", "frames 2", "buttonup Secondary", "wait 15", "click Draw");
                var player = Boomtown.Game.PlayerInput.GetPlayers().First();
                var bank = UnityEngine.Object.FindObjectOfType<Bank>();
                var rob = UnityEngine.Object.FindObjectOfType<ObjectiveRob>();
                for (int i = 0; i < 20; ++i) { s.Run("wait 1"); o.WriteLine(UnityEngine.Time.time + " player " + player.GetPosition() + " hp " + player.GetHealth() + " bank " + bank.Security + " money " + player.GetMoney() + " rob " + rob.IsComplete() + " " + rob.UpdatedText + " drawn " + player.IsWeaponDrawn + " f " + Host.Build.Get<System.Collections.Generic.List<Character>>(bank, "m_friendly").Count + " h " + string.Join(",", Host.Build.Get<System.Collections.Generic.List<Character>>(bank, "m_hostile").Select(c => c.name)) + " l " + Host.Build.Get<System.Collections.Generic.List<Character>>(bank, "m_lawmen").Count); }
                foreach (var l in s.Log.Where(l => !l.StartsWith("Load") && !l.Contains("MapBounds")).Take(80)) o.WriteLine(l);
            }
        }
    }
}
