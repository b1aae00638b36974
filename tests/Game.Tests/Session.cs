using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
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
            UnityEngine.Debug.SetDebugBuild(development);
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "boomtown-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
            // The game keeps the settings path once it has asked for it, as its data folder never
            // changes while it runs; each session here has its own.
            typeof(Boomtown.Game).GetField("_filepath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Application.logMessageReceived += Record;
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

        public void Dispose()
        {
            Application.logMessageReceived -= Record;
            EngineLoop.Reset();
        }
    }
}
