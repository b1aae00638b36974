using System;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class TutorialScratch
    {
        readonly ITestOutputHelper m_out;
        public TutorialScratch(ITestOutputHelper output) { m_out = output; }

        static string P(Vector3 v) { return "(" + v.x.ToString("0.0") + "," + v.z.ToString("0.0") + ")"; }

        void Dump(string label)
        {
            if (Boomtown.Game.Instance == null) { m_out.WriteLine(label + ": no game, scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); return; }
            var tut = UnityEngine.Object.FindObjectOfType<Tutorial>();
            Func<string, Character> f = n => tut == null ? null : Host.Build.Get<Character>(tut, n);
            var b1 = f("m_firstBrother"); var b2 = f("m_secondBrother"); var posse = f("m_posse");
            var train = Boomtown.Game.TrainManager.GetTrain();
            var tipGo = Host.Program.FindObject("Tip").GetComponent<TipManager>();
            var tip = Host.Build.Get<TMPro.TMP_Text>(tipGo, "m_tip");
            var pi = Boomtown.Game.PlayerInput;
            var ctl = pi.GetControlled();
            var pc = ctl.Count > 0 ? ctl[0] : null;
            var ch = pc == null ? null : pc.GetCharacter();
            var vis = Boomtown.Game.CharacterVisibility;
            string s = label + ": train " + train.GetStatus() + " pre " + Boomtown.Game.IsPreGame + " ended " + Boomtown.Game.IsGameEnded + " t " + Boomtown.Game.Time.GetGameTime().ToString("0.0") + " paused " + Boomtown.Game.Time.IsPaused();
            if (ch != null) s += "\n   me " + P(ch.transform.position) + " hp " + ch.GetHealth() + " sel " + (pi.SelectedController != null) + " mov " + ch.IsMoving + " cover " + pc.IsInCover() + " dive " + ch.IsDiving + " drawn " + ch.IsWeaponDrawn + " reload " + ch.IsReloading + " tac " + pi.IsInTacticsMode() + " inpaused " + pi.m_paused;
            if (b1 != null) s += "\n   b1 " + P(b1.transform.position) + " vis " + vis.AmIVisible(b1) + " mark " + pi.IsMarked(b1) + " dead " + b1.IsDead + " hp " + b1.GetHealth();
            if (b2 != null) s += "\n   b2 " + P(b2.transform.position) + " vis " + vis.AmIVisible(b2) + " dead " + b2.IsDead;
            if (posse != null) s += "\n   posse " + P(posse.transform.position) + " vis " + vis.AmIVisible(posse) + " dead " + posse.IsDead;
            var col = Host.Build.Get<Collider>(pi, "m_colliderUnderCursor");
            s += "\n   under " + (col == null ? "null" : col.name + " " + P(col.transform.position)) + " mouse " + Input.mousePosition + " cam " + Camera.main.transform.position;
            s += "\n   tip[" + tip.canvasRenderer.GetAlpha() + "] " + tip.text;
            foreach (var c in UnityEngine.Object.FindObjectsOfType<Character>()) if (!c.IsPlayerOwned() && (c.IsWeaponDrawn || c.IsDead || c.name.StartsWith("Sheriff") || c.name.StartsWith("Deputy"))) s += "\n   * " + c.name + " " + P(c.transform.position) + " drawn " + c.IsWeaponDrawn + " dead " + c.IsDead;
            var d = UIWidgets.Dialog.Current; if (d != null) s += "\n   dialog " + d.Title;
            m_out.WriteLine(s);
        }

        [Fact]
        public void Explore()
        {
            using (var session = new Session(development: File.Exists("/tmp/tutorial/dev"))) {
                int seen = 0;
                foreach (string raw in File.ReadAllLines(Environment.GetEnvironmentVariable("CMDS") ?? "/tmp/tutorial/cmds.txt")) {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    if (line.StartsWith("newcampaign")) session.NewCampaign(difficulty: line.Length > 12 ? int.Parse(line.Substring(12)) : 1);
                    else if (line.StartsWith("seed")) UnityEngine.Random.InitState(int.Parse(Environment.GetEnvironmentVariable("SEED") ?? line.Substring(5)));
                    else if (line.StartsWith("dump")) Dump(line);
                    else if (line == "log") { foreach (var l in session.Log.Skip(seen).Where(l => !l.Contains("MapBounds") && !l.StartsWith("Load"))) m_out.WriteLine("  | " + l); seen = session.Log.Count; }
                    else { try { session.Run(line); } catch (Exception e) { m_out.WriteLine("! " + line + ": " + e); } }
                }
                foreach (var l in session.Log.Skip(seen).Where(l => !l.Contains("MapBounds") && !l.StartsWith("Load"))) m_out.WriteLine("  | " + l);
            }
        }
    }
}
