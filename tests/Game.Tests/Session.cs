using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A run of the game from the start, as the host does it: a fresh engine, a fresh data folder,
    /// the front-end scene, then commands as a user types them. The log is kept for assertions.
    /// </summary>
    public class Session : IDisposable
    {
        public readonly string DataPath;
        public readonly List<string> Log = new List<string>();

        public Session(bool development = false, string dataPath = null)
        {
            EngineLoop.Reset();
            // The game's registries are static; it clears them when a mission returns to the
            // front end (Game.Clear), and a session may end inside a mission.
            Database<Character>.Reset();
            Database<Seat>.Reset();
            Database<Door>.Reset();
            Database<Item>.Reset();
            Database<CoverNode>.Reset();
            UnityEngine.Debug.SetDebugBuild(development);
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "boomtown-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
            // The game keeps the settings path once it has asked for it, as its data folder never
            // changes while it runs; each session here has its own.
            typeof(Boomtown.Game).GetField("_filepath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // The tutorial's intro plays once a run (Tutorial.SkipIntro, static); each session is a
            // new run.
            Tutorial.SkipIntro = false;
            Application.logMessageReceived += Record;
            // Dates and times are written as the machine's culture would; every run writes them alike.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The dice start from the tick count, and each town reseeds them from the clock as it
            // loads (Game.LoadFramework); fixed at the start and again as each scene has loaded,
            // before anything in it plays, a run plays out the same each time.
            UnityEngine.Random.InitState(Seed);
            SceneManager.sceneLoaded += Seeded;
            Host.Program.Start();
        }

        void Record(string condition, string stackTrace, LogType type)
        {
            Log.Add((type == LogType.Log ? "" : type + ": ") + condition);
        }

        /// <summary>Runs host commands, one a line.</summary>
        public Session Run(params string[] lines)
        {
            foreach (string line in lines) {
                Host.Program.Run(line);
            }
            return this;
        }

        /// <summary>Errors and exceptions the game logged.</summary>
        public IEnumerable<string> Errors
        {
            get { return Log.FindAll(l => l.StartsWith("Error") || l.StartsWith("Exception") || l.StartsWith("Assert")); }
        }

        /// <summary>From the title to the tutorial town: difficulty, gang name, founder, adjective.</summary>
        public Session NewCampaign(string gang = "Red River", int difficulty = 1)
        {
            return Run("frames 5", "click NewGame", "frames 2",
                "invoke Difficulties ListView.Select " + difficulty, "click ConfirmDifficulty", "frames 5",
                "text GangName " + gang, "key Return", "frames 10",
                "invoke Founders ListViewIcons.Select 0", "wait 4",
                "invoke Adjective Dropdown.set_value 2", "wait 2", "frames 5");
        }

        const int Seed = 1;

        static void Seeded(Scene scene, LoadSceneMode mode)
        {
            UnityEngine.Random.InitState(Seed);
        }

        /// <summary>
        /// A campaign of `members` outlaws (made as the game makes prospects) that has reached
        /// `mission`, launched as the outfitter launches it: a manifest of the first members, each
        /// with a revolver, and Frontend.LoadLevel into the town that holds the mission. Member i
        /// has the talents perks[i] when given (else random ones).
        /// </summary>
        public Session StartMission(string mission, int agents = 1, int members = 4, int xp = 1000, params string[][] perks)
        {
            Run("frames 2");
            Boomtown.Game.NewSave();
            GameSave save = Boomtown.Game.Save;
            save.m_gang = "Test Gang";
            save.m_money = 5000;
            for (int i = 0; i < members; ++i) {
                var member = new CharacterSave();
                member.m_gender = Boomtown.Character.Gender.Male;
                member.m_name = Boomtown.Game.NameGenerator.Generate(member.m_gender);
                member.m_appearance = Boomtown.Game.AppearanceGenerator.GenerateOutlaw(member.m_gender);
                member.m_perks = i < perks.Length ? perks[i].Concat(new string[4]).Take(4).ToArray() : Boomtown.Game.GeneratePerks();
                member.GiveXP(xp);
                save.m_characters.Add(member);
            }
            foreach (MissionData data in Boomtown.Game.Campaign) {
                save.m_missions.Add(new MissionSave { m_name = data.Name });
                if (data.Name == mission) {
                    break;
                }
            }
            var manifest = new Manifest();
            manifest.m_mission = mission;
            manifest.m_town = Host.FrontendScene.Towns.First(t => t.Value.Any(m => m.EndsWith(" " + mission))).Key;
            manifest.m_numAgents = agents;
            foreach (CharacterSave member in save.m_characters.Take(agents)) {
                manifest.m_agents.Add(new Manifest.Agent { m_id = member.m_id, m_weapon = 0 });
            }
            Frontend.Manifest = manifest;
            Frontend.Instance.LoadLevel();
            return Run("frames 5");
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Record;
            EngineLoop.Reset();
        }
    }
}
