using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class RenownScratch
    {
        readonly ITestOutputHelper m_out;
        public RenownScratch(ITestOutputHelper o) { m_out = o; }
        [Fact]
        public void LoadVet()
        {
            string dir = "/tmp/renown-vet-copy";
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            foreach (var f in Directory.GetFiles("/tmp/renown-vet")) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            using (var session = new Session(dataPath: dir)) {
                session.Run("frames 5", "click LoadGame", "frames 2", "invoke Saves ListView.Select 0", "click ConfirmLoad", "frames 10", "pointer RattleCrossing click", "wait 1");
                var missions = Host.Program.FindObject("Missions").GetComponent<UIWidgets.ListViewIcons>();
                m_out.WriteLine("missions " + string.Join(",", missions.DataSource.Select(m => m.Name)));
                session.Run("invoke Missions ListViewIcons.Select 1", "frames 2");
                m_out.WriteLine("outfitting " + Host.Program.FindObject("Outfitting").activeSelf);
                var inv = Object.FindObjectsOfType<UIWidgets.ListViewIcons>().Select(l => l.name + ":" + string.Join("/", l.DataSource.Select(d => d.Name))).ToList();
                m_out.WriteLine("lists " + string.Join(" | ", inv));
                session.Run("pointer Weapon(Clone)#0 down right", "frames 2");
                m_out.WriteLine("play " + Host.Program.FindObject("Play").GetComponent<UnityEngine.UI.Button>().interactable);
                session.Run("pointer Play click", "frames 10");
                m_out.WriteLine("scene " + SceneManager.GetActiveScene().name);
                foreach (var l in session.Log.Where(l => !l.Contains("Loaded"))) m_out.WriteLine(l);
            }
        }
    }
}
