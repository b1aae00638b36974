using System;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CommandScratch
    {
        static void Say(string t) { File.AppendAllText("/tmp/command-out/scratch.txt", t + "\n"); }
        static void Dump(Session s, string title)
        {
            var w = new System.Text.StringBuilder();
            w.AppendLine("== " + title + " t=" + Boomtown.Game.Time.GetGameTime() + " paused=" + Boomtown.Game.Time.IsPaused() + " ts=" + UnityEngine.Time.timeScale + " pre=" + Boomtown.Game.IsPreGame + " tactics=" + Boomtown.Game.PlayerInput.IsInTacticsMode() + " cam=" + Camera.main.transform.position + " zoom=" + Camera.main.GetComponent<CameraController>().Zoom);
            foreach (var c in Database<Character>.Dump()) {
                w.AppendLine(string.Format("{0} pos={1} hp={2}/{3} acc={4} dex={5} ev={6} weapon={7} perks={8} ctrl={9} sel={10} moving={11}",
                    c.name, c.GetPosition(), c.GetHealth(), c.GetMaxHealth(), c.m_accuracy, c.m_dexterity, c.m_evasiveness,
                    c.Weapon == null ? "-" : c.Weapon.GetName(), string.Join(",", c.Perks.Select(p => p.GetName())), c.Controller == null ? "-" : c.Controller.GetType().Name,
                    c.PlayerController != null && Boomtown.Game.PlayerInput.GetControlled().Values.Contains(c.PlayerController) ? (object)c.PlayerController.IsSelected : "-", c.IsMoving));
            }
            foreach (var l in s.Log.Where(l => !l.Contains("entered MapBounds") && !l.StartsWith("Load"))) w.AppendLine("  log: " + l);
            s.Log.Clear();
            File.AppendAllText("/tmp/command-out/scratch.txt", w.ToString());
        }

        static string Sel() { return string.Join(",", Boomtown.Game.PlayerInput.GetControlled().Values.Where(c => c.IsSelected).Select(c => c.GetCharacter().m_name.First + "#" + c.GetIndex())); }
        static string Markers() { return string.Join(" ", UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(true).Where(r => r.name == "Destination Marker").Select(r => r.enabled + "@" + r.transform.position + ":" + (r.sprite == null ? "null" : r.sprite.name))); }

        static string Card(string n) {
            var a = Host.Program.FindObject(n).GetComponent<PipeAvatar>();
            Func<string, object> f = x => Host.Build.Get<object>(a, x);
            var health = (UnityEngine.UI.Slider)f("m_health"); var bar = (UnityEngine.UI.Slider)f("m_actionBar");
            return n + " active=" + a.gameObject.activeSelf + " name=" + ((TMPro.TMP_Text)f("m_name")).text + " hp=" + health.value + "/" + health.maxValue
              + " ammo=" + ((TMPro.TMP_Text)f("m_ammo")).text + " ammoOn=" + ((TMPro.TMP_Text)f("m_ammo")).enabled + " ammoColor=" + ((TMPro.TMP_Text)f("m_ammo")).color
              + " bar=" + bar.gameObject.activeSelf + ":" + bar.value + ":" + ((TMPro.TMP_Text)f("m_actionText")).text + " sel=" + ((UnityEngine.UI.Image)f("m_selection")).enabled
              + " color=" + ((UnityEngine.UI.Image)f("m_colorID")).color + " weapon=" + ((UnityEngine.UI.Image)f("m_weapon")).sprite + " dead=" + ((GameObject)f("m_dead")).activeSelf;
        }
        static string Perks() { return string.Join(" ", UnityEngine.Object.FindObjectsOfType<PipePerk>().Select(p => p.name + "(" + p.GetComponent<UnityEngine.UI.Button>().interactable + "," + p.GetComponent<CanvasGroup>().alpha + "," + Host.Build.Get<TMPro.TMP_Text>(p, "m_name").text + "," + Host.Build.Get<TMPro.TMP_Text>(p, "m_name").fontStyle + "," + p.transform.parent.name + ")")); }
        static string Tip() { var t = Host.Build.Get<TMPro.TMP_Text>(Host.Program.FindObject("Tip").GetComponent<TipManager>(), "m_tip"); return "tip '" + t.text + "' a=" + t.canvasRenderer.GetAlpha(); }
        static string Tac() { var h = Host.Program.FindObject("TacticalHUD").GetComponent<TacticalHUD>(); return "tac vignette=" + Host.Build.Get<Behaviour>(h, "m_vignette").enabled + " pregame=" + Host.Build.Get<TMPro.TMP_Text>(h, "m_preGameText").enabled + " fog=" + Camera.main.GetComponent<Desaturate>().Color + " hud=" + Host.Program.FindObject("HUD").GetComponent<CanvasGroup>().alpha; }

        [Fact]
        public void Hud()
        {
            if (Environment.GetEnvironmentVariable("COMMAND_SCRATCH") == null) return;
            File.WriteAllText("/tmp/command-out/scratch.txt", "");
            using (var s = new Session()) {
                s.StartMission("Rivalry Shootout", 2, 4, 3000, new[] { "Knife Throw", "Pocket Sand", "Remedy", "Adrenaline" }, new[] { "Play Dead", "Loot Corpse", "Bribery", "Dual Wield" });
                Say(Card("Avatar0")); Say(Card("Avatar1")); Say(Perks()); Say(Tip()); Say(Tac());
                Say("date " + Boomtown.Game.Time.GetDateTimeString());
                s.Run("key Space", "frames 2"); Say(Tac());
                s.Run("key Space", "frames 2"); Say(Tac() + " paused=" + Boomtown.Game.Time.IsPaused());
                s.Run("click Tactics", "frames 2"); Say(Tac() + " paused=" + Boomtown.Game.Time.IsPaused());
                s.Run("key Alpha1", "key C", "frames 5"); Say(Card("Avatar0")); Say(Card("Avatar1"));
                s.Run("wait 2"); Say(Card("Avatar0"));
                s.Run("key R", "frames 3"); Say(Card("Avatar0"));
                s.Run("wait 3"); Say(Card("Avatar0"));
                s.Run("pointer Perk0KnifeThrow click", "frames 2"); Say(Perks()); Say(Tip());
                s.Run("buttondown Secondary", "frames 3", "buttonup Secondary", "frames 2"); Say(Perks()); Say(Tip());
                s.Run("pointer Perk1PlayDead click", "frames 3"); Say(Perks()); Say(Tip());
                s.Run("wait 90"); Say("date " + Boomtown.Game.Time.GetDateTimeString() + " play " + Boomtown.Game.GetPlayTime());
                foreach (var l in s.Log.Where(l => !l.Contains("entered MapBounds") && !l.StartsWith("Load"))) Say("  log: " + l);
            }
            using (var s = new Session()) {
                s.StartMission("Hostile Takeover", 3);
                var t = Host.Program.FindObject("ObjectiveTimer").GetComponent<ObjectiveTimer>();
                Func<string> T = () => "timer '" + Host.Build.Get<TMPro.TMP_Text>(t, "m_title").text + "' " + Host.Build.Get<TMPro.TMP_Text>(t, "m_timer").text + " a=" + Host.Build.Get<TMPro.TMP_Text>(t, "m_timer").canvasRenderer.GetAlpha() + " color=" + Host.Build.Get<TMPro.TMP_Text>(t, "m_timer").color;
                Say(T());
                var list = Host.Program.FindObject("ObjectiveList").GetComponent<UIWidgets.ListViewIcons>();
                Say("objectives: " + string.Join(" | ", list.DataSource.Select(d => d.Name)));
                s.Run("key Space", "wait 52"); Say(T());
                s.Run("wait 10"); Say(T());
                var b = Host.Program.FindObject("ObjectiveBanner").GetComponent<ObjectiveBanner>();
                Say("banner " + Host.Build.Get<UnityEngine.UI.Text>(b, "m_title").text + " / " + Host.Build.Get<UnityEngine.UI.Text>(b, "m_body").text + " a=" + Host.Build.Get<UnityEngine.UI.Text>(b, "m_title").canvasRenderer.GetAlpha());
                foreach (var l in s.Log.Where(l => !l.Contains("entered MapBounds") && !l.StartsWith("Load"))) Say("  log: " + l);
            }
        }

        [Fact]
        public void Command()
        {
            if (Environment.GetEnvironmentVariable("COMMAND_SCRATCH") == null) return;
            File.WriteAllText("/tmp/command-out/scratch.txt", "");
            using (var s = new Session()) {
                s.StartMission("Rivalry Shootout", 2);
                Say("start sel " + Sel());
                s.Run("key Alpha2"); Say("key2 sel " + Sel());
                s.Run("key Alpha0"); Say("key0 sel " + Sel());
                s.Run("mouseworld 44 0 6", "frames 1", "button Primary", "frames 1"); Say("click sel " + Sel());
                s.Run("mouseworld 42 0 4", "frames 1", "buttondown Primary", "frames 2", "mouseworld 48 0 8", "wait 0.3", "buttonup Primary", "frames 1"); Say("drag sel " + Sel());
                s.Run("click Avatar1", "frames 1"); Say("avatar sel " + Sel());
                s.Run("key Space", "frames 2");
                s.Run("mouseworld 40 0 8", "frames 1", "buttondown Secondary", "frames 3", "buttonup Secondary", "frames 2");
                Say("move markers " + Markers() + " type=" + Boomtown.Game.PlayerInput.SelectedController.DestinationType);
                s.Run("wait 3"); Say("after move markers " + Markers());
                s.Run("mouseworld 36 0 15.4", "frames 1", "buttondown Secondary", "frames 3", "buttonup Secondary", "frames 2");
                Say("cover markers " + Markers() + " type=" + Boomtown.Game.PlayerInput.SelectedController.DestinationType);
                s.Run("wait 3"); Say("after cover markers " + Markers() + " incover=" + Boomtown.Game.PlayerInput.SelectedController.IsInCover());
                s.Run("mouseworld 36 0 10", "frames 1", "buttondown Secondary", "frames 3", "buttonup Secondary", "frames 10", "key F", "frames 2");
                Say("after stop markers " + Markers() + " pos " + Boomtown.Game.PlayerInput.SelectedController.GetPosition() + " moving " + Boomtown.Game.PlayerInput.SelectedController.IsMoving);
                s.Run("mouseworld 38 0 12", "frames 1", "buttondown Secondary", "frames 3", "buttonup Secondary", "frames 2");
                Say("wall: moving " + Boomtown.Game.PlayerInput.SelectedController.IsMoving + " markers " + Markers());
                Say("cam " + Camera.main.transform.position);
                s.Run("mouse 1910 540", "frames 1", "mouse 1919 540", "wait 1"); Say("edge cam " + Camera.main.transform.position);
                s.Run("mouse 1919 540", "frames 1", "mouse 1919 540", "wait 1"); Say("edge still cam " + Camera.main.transform.position);
                s.Run("mouse 960 540", "frames 1");
                Say("under " + Camera.main.ScreenToWorldPoint(new Vector3(960, 540, 20)));
                s.Run("buttondown Tertiary", "frames 1", "mouse 760 540", "frames 2", "buttonup Tertiary", "frames 2"); Say("grab cam " + Camera.main.transform.position + " under " + Camera.main.ScreenToWorldPoint(new Vector3(760, 540, 20)));
                s.Run("mouse 960 540", "frames 1", "scroll 0.5", "frames 1"); Say("zoom " + Camera.main.GetComponent<CameraController>().Zoom + " cam " + Camera.main.transform.position + " size " + Camera.main.orthographicSize);
                s.Run("scroll 0.5", "frames 1"); Say("zoom max " + Camera.main.GetComponent<CameraController>().Zoom + " cam " + Camera.main.transform.position + " size " + Camera.main.orthographicSize);
                s.Run("scroll -5", "frames 1"); Say("zoom min " + Camera.main.GetComponent<CameraController>().Zoom + " cam " + Camera.main.transform.position + " size " + Camera.main.orthographicSize);
                s.Run("axis Horizontal -1", "frames 10", "axis Horizontal 0", "frames 1"); Say("pan cam " + Camera.main.transform.position);
                s.Run("wait 2"); Say("pan settled cam " + Camera.main.transform.position);
                s.Run("axis Horizontal -1", "axis Vertical -1", "wait 3", "axis Horizontal 0", "axis Vertical 0", "frames 1"); Say("bound cam " + Camera.main.transform.position);
                foreach (var l in s.Log.Where(l => !l.Contains("entered MapBounds") && !l.StartsWith("Load"))) Say("  log: " + l);
            }
        }

        [Fact]
        public void Explore()
        {
            if (Environment.GetEnvironmentVariable("COMMAND_SCRATCH") == null) return;
            File.WriteAllText("/tmp/command-out/scratch.txt", "");
            using (var s = new Session()) {
                s.StartMission("Rivalry Shootout", 2);
                Dump(s, "start");
                foreach (var n in new[] { "TownName", "Population" }) { var t = Host.Program.FindObject(n).GetComponent<TMPro.TMP_Text>(); Say(n + ": " + t.text + " enabled=" + t.enabled + " alpha=" + t.alpha); }
                var list = Host.Program.FindObject("ObjectiveList").GetComponent<UIWidgets.ListViewIcons>();
                Say("objectives: " + string.Join(" | ", list.DataSource.Select(d => d.Name)));
                s.Run("wait 2");
                Dump(s, "after 2s");
                s.Run("key Space", "wait 1");
                Dump(s, "after space");
            }
        }
    }
}
