// Stand-in for Facepunch.Steamworks' Client, Achievements and Achievement: states kept in memory.

// No Steam: achievements are locked until the game's own Trigger calls unlock them.
using System;
using System.Collections.Generic;

namespace Facepunch.Steamworks
{
    public class Client : IDisposable
    {
        /// <summary>The client made last, until it is disposed.</summary>
        public static Client Instance { get; private set; }

        public uint AppId { get; private set; }
        public bool IsValid { get { return Instance == this; } }
        public Achievements Achievements { get; private set; }

        public Client(uint appId)
        {
            AppId = appId;
            Achievements = new Achievements();
            Instance = this;
        }

        public void Dispose() { if (Instance == this) Instance = null; }
    }

    public class Achievements
    {
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public IEnumerable<Achievement> All { get { return achievements.Values; } }

        /// <summary>The achievement with this id; an unknown id makes a locked one.</summary>
        public Achievement Find(string identifier)
        {
            Achievement achievement;
            if (!achievements.TryGetValue(identifier, out achievement))
            {
                achievement = new Achievement(identifier);
                achievements.Add(identifier, achievement);
            }
            return achievement;
        }

        /// <summary>Unlocks the achievement; returns true.</summary>
        public bool Trigger(string identifier, bool apply = true)
        {
            Find(identifier).State = true;
            return true;
        }
    }

    public class Achievement
    {
        public string Id { get; private set; }
        public bool State { get; internal set; }

        public Achievement(string id) { Id = id; }
    }
}
