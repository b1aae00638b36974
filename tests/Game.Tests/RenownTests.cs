using System.Collections.Generic;
using System.Linq;
using Boomtown;
using Facepunch.Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Mission stats and the kill log in the save, nicknames and their banner,
    /// Steam achievements, the wanted poster, the music, interface sounds and voice barks.
    /// </summary>
    public class RenownTests
    {
        static Character Player { get { return Boomtown.Game.PlayerInput.GetPlayers().First(); } }

        /// <summary>The living townsfolk other than the mission's target outlaw.</summary>
        static List<Character> Bystanders
        {
            get { return Object.FindObjectsOfType<Character>().Where(c => !c.IsPlayerOwned() && !c.IsDead && c.m_occupation != Occupation.Outlaw).ToList(); }
        }

        static Character Npc(Occupation occupation)
        {
            return Object.FindObjectsOfType<Character>().First(c => !c.IsPlayerOwned() && c.m_occupation == occupation);
        }

        /// <summary>The player kills the victim with a revolver, as a bullet that lands does.</summary>
        static void Kill(Session session, Character victim, Character dealer = null)
        {
            victim.ApplyDamage(1000, Vector3.zero, dealer ?? Player, DamageType.Revolver);
            session.Run("frames 1");
        }

        /// <summary>
        /// A mission of Rattle Crossing, begun: the pre-game tactics mode left. `settings` runs in
        /// the front end, before the launch.
        /// </summary>
        static Session Mission(int xp = 1000, System.Action settings = null)
        {
            // Achievements are kept for the whole run, as Steam keeps them; each test starts afresh.
            if (Client.Instance != null) {
                Client.Instance.Dispose();
            }
            var session = new Session();
            if (settings != null) {
                settings();
            }
            session.StartMission("Rivalry Shootout", agents: 1, xp: xp);
            return session.Run("key Space", "frames 2");
        }

        static AudioSource[] Sources(Component owner)
        {
            return owner.GetComponentsInChildren<AudioSource>();
        }

        static bool Playing(Component owner, AudioClip clip)
        {
            return clip != null && Sources(owner).Any(s => s.enabled && s.clip == clip && s.isPlaying);
        }

        /// <summary>Runs frames until the condition holds, for at most the given seconds.</summary>
        static bool Within(Session session, float seconds, System.Func<bool> condition)
        {
            for (int frame = 0; frame < seconds * 60 && !condition(); frame++) {
                session.Run("frames 1");
            }
            return condition();
        }

        /// <summary>The clip Voice loaded for a gender's bark (its library is kept for the whole run).</summary>
        static AudioClip VoiceClip(Character speaker, Voice.Type type)
        {
            var library = (Dictionary<Character.Gender, Dictionary<Voice.Type, AudioClip[]>>)typeof(Voice)
                .GetField("LIBRARY", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            return library[speaker.m_gender][type][0];
        }

        static AudioClip Clip(Component owner, string field) { return Host.Build.Get<AudioClip>(owner, field); }

        static bool Unlocked(string achievement) { return SteamAchievements.IsUnlocked(achievement); }

        [Fact]
        public void MissionStatsAndTheKillLogAreCommittedToTheSave()
        {
            using (var session = Mission()) {
                Character player = Player, marshal = Npc(Occupation.Marshal), outlaw = Npc(Occupation.Outlaw);
                // The sheriff's kill is no gang member's: it is not counted.
                Kill(session, Npc(Occupation.Farmer), Npc(Occupation.Sheriff));
                Kill(session, marshal);
                Assert.Equal(1, Boomtown.Game.Stats[player].m_kills);
                Kill(session, outlaw);
                session.Run("wait 20", "key Space", "frames 10");

                Assert.Equal("Frontend", SceneManager.GetActiveScene().name);
                GameSave save = SaveSystem.LoadGame("Test Gang");
                Assert.Equal(new[] { marshal.m_name.GetFullName(), outlaw.m_name.GetFullName() }, save.m_stats.m_kills.Select(k => k.m_name));
                Assert.All(save.m_stats.m_kills, k => Assert.Equal("Rattle Crossing", k.m_location));
                Assert.All(save.m_stats.m_kills, k => Assert.False(string.IsNullOrEmpty(k.m_tag)));
                PlayerStats stats = save.m_characters.Find(c => c.m_id == player.m_save.m_id).m_stats;
                Assert.Equal(2, stats.m_kills);
                Assert.Equal(2, stats.m_revolverKills);
                Assert.Equal(marshal.GetMaxHealth() + outlaw.GetMaxHealth(), stats.m_damageDealt);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void AVeteranEarnsOneNicknameWithItsBannerAndARestartTakesItBack()
        {
            using (var session = Mission(xp: 9000)) {
                Character player = Player;
                foreach (Character victim in Bystanders.Take(3)) {
                    Kill(session, victim);
                }
                string nick = player.m_save.m_name.Nick;
                Assert.False(string.IsNullOrEmpty(nick));
                Assert.True(Playing(Boomtown.Game.SFX, Clip(Boomtown.Game.SFX, "m_nickname")));
                session.Run("wait 1");
                var banner = Object.FindObjectOfType<NicknameBanner>();
                Assert.StartsWith(player.m_name.First + " " + player.m_name.Last, Host.Build.Get<TMPro.TMP_Text>(banner, "m_title").text);
                Assert.Equal(nick, Host.Build.Get<TMPro.TMP_Text>(banner, "m_text").text);
                Assert.Equal(1f, Host.Build.Get<CanvasGroup>(banner, "m_canvasGroup").alpha);
                Assert.True(Unlocked(SteamAchievements.MADE_THE_PAPERS));

                // One nickname a mission: the next kill keeps it.
                Kill(session, Bystanders.First());
                Assert.Equal(nick, player.m_save.m_name.Nick);

                session.Run("click Restart", "frames 5");
                Assert.True(string.IsNullOrEmpty(player.m_save.m_name.Nick));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void NicknamesSkipRookiesAndRulesAlreadyUsedInTheCampaign()
        {
            using (var session = Mission(xp: 1000)) {
                foreach (Character victim in Bystanders.Take(4)) {
                    Kill(session, victim);
                }
                Assert.True(string.IsNullOrEmpty(Player.m_save.m_name.Nick));
            }
            using (var session = Mission(xp: 9000)) {
                // Neither quick nor accurate enough for Quickdraw or Sniper: three solo kills earn
                // Solo, unless the campaign has used it; a fourth in the same spree earns Killspree,
                // tried before Lucky (four kills without a scratch).
                Player.m_save.m_dexterity = Player.m_save.m_accuracy = 0;
                Boomtown.Game.Save.m_usedNicknameRules.Add(SoloRule.Name);
                List<Character> victims = Bystanders;
                for (int i = 0; i < 3; i++) {
                    Kill(session, victims[i]);
                }
                Assert.True(string.IsNullOrEmpty(Player.m_save.m_name.Nick));
                Kill(session, victims[3]);
                Assert.Contains(Player.m_save.m_name.Nick, NameGenerator.LoadList("Data/Nicknames/Killspree"));
            }
        }

        [Fact]
        public void AchievementsUnlockForLongShotsAndKillSprees()
        {
            using (var session = Mission()) {
                Character player = Player;
                List<Character> victims = Bystanders;
                victims[0].transform.position = player.GetPosition() + new Vector3(14.9f, 0f, 0f);
                Kill(session, victims[0]);
                Assert.False(Unlocked(SteamAchievements.TRANSCONTINENTAL));
                victims[1].transform.position = player.GetPosition() + new Vector3(0f, 0f, 15f);
                Kill(session, victims[1]);
                Assert.True(Unlocked(SteamAchievements.TRANSCONTINENTAL));

                // Five kills, each within three seconds of the last, make a spree of five.
                for (int i = 2; i < 4; i++) {
                    Kill(session, victims[i]);
                }
                Assert.False(Unlocked(SteamAchievements.FIVE_KILLSPREE));
                Kill(session, victims[4]);
                Assert.True(Unlocked(SteamAchievements.FIVE_KILLSPREE));
                Assert.False(Unlocked(SteamAchievements.TEN_KILLSPREE));

                // Without Steam the unlock is refused and logged.
                Client.Instance.Dispose();
                Assert.False(SteamAchievements.Unlock(SteamAchievements.AVIAN_TWIN));
                Assert.Contains("Error: Achievement unlock failed. Not connected to Steam.", session.Log);
            }
        }

        [Fact]
        public void AWantedPosterShowsOnceWhenTheGangMembersThreatTurnsFatal()
        {
            using (var session = Mission()) {
                Character player = Player;
                player.SetMaxHealth(100000);
                // The sheriff takes the player for a killer, then loses sight of him: the threat
                // goes into the town's shared memory.
                AIController sheriff = Npc(Occupation.Sheriff).AIController;
                sheriff.Threat.ForceSee(player);
                sheriff.Threat.InformThreat(player, ThreatLevel.Fatal);
                var manager = Object.FindObjectOfType<WantedManager>();
                Assert.True(Within(session, 10f, () => manager.GetComponentsInChildren<WantedWidget>().Length == 1));
                Assert.Equal(ThreatLevel.Fatal, Threat.GetGlobalThreatLevel(player));
                Assert.True(Playing(Boomtown.Game.Music, Host.Build.Get<AudioClip[]>(Boomtown.Game.Music, "m_alertStingers")[0]));

                session.Run("wait 0.5");
                WantedWidget poster = manager.GetComponentsInChildren<WantedWidget>().Single();
                Assert.Equal(player.m_name.GetFullName(), Host.Build.Get<TMPro.TMP_Text>(poster, "m_name").text);
                Assert.Same(player.m_appearance.m_headSprites[1], Host.Build.Get<UnityEngine.UI.Image>(poster, "m_portrait").sprite);
                Assert.Equal(new Vector2(176f, 200f), poster.GetComponent<RectTransform>().sizeDelta);

                session.Run("wait 8");
                Assert.False(poster.gameObject.activeSelf);
                Assert.Equal(2, manager.transform.childCount);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void MusicTurnsToCombatAndBackAndTheVictoryStingerEndsIt()
        {
            using (var session = Mission(settings: () => { Boomtown.Game.Settings.m_musicVolume = 0.25f; Boomtown.Game.Settings.m_gameVolume = 0f; })) {
                GameMusicController music = Boomtown.Game.Music;
                float musicVol, gameVol;
                music.MasterMixer.GetFloat("musicVol", out musicVol);
                music.MasterMixer.GetFloat("gameVol", out gameVol);
                Assert.Equal(-30f, musicVol);
                Assert.Equal(-80f, gameVol);
                AudioSource ambient = Host.Build.Get<AudioSource>(music, "m_ambientAudio"), combat = Host.Build.Get<AudioSource>(music, "m_combatAudio");
                Assert.Contains(ambient.clip, Host.Build.Get<AudioClip[]>(music, "m_ambienceSelection"));
                Assert.True(ambient.isPlaying);

                // The sheriff takes the player for a killer: combat, its stinger and, after the
                // one-second fade, its track. Bribed at once, he forgets the player without a
                // word; the fade still running drops the first call to leave combat, a later
                // look leaves it.
                AIController sheriff = Npc(Occupation.Sheriff).AIController;
                sheriff.Threat.InformThreat(Player, ThreatLevel.Fatal);
                Assert.True(music.InCombat);
                Assert.True(Playing(music, Host.Build.Get<AudioClip[]>(music, "m_combatStingers")[0]));
                sheriff.Bribe();
                Assert.True(Playing(sheriff, VoiceClip(sheriff.GetCharacter(), Voice.Type.Bribed)));
                session.Run("wait 1.1");
                Assert.True(combat.isPlaying);
                session.Run("wait 1");
                Assert.False(music.InCombat);

                Boomtown.Game.Instance.ForceVictory();
                Assert.True(Within(session, 5f, () => Playing(music, Clip(music, "m_victoryStinger"))));
                Assert.True(Unlocked(SteamAchievements.PARTTIME_PACIFIST));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void InterfaceSoundsAndVoiceBarksPlay()
        {
            using (var session = Mission()) {
                GameSFXController sfx = Boomtown.Game.SFX;
                session.Run("key F1", "frames 1");
                Assert.True(Playing(sfx, Clip(sfx, "m_help")));

                Character victim = Npc(Occupation.Marshal);
                victim.ApplyDamage(10, Vector3.zero, Player, DamageType.Revolver);
                Assert.True(Playing(victim, VoiceClip(victim, Voice.Type.Hit)));
                Kill(session, victim);
                Assert.True(Playing(victim, VoiceClip(victim, Voice.Type.Death)));
                Assert.Empty(session.Errors);
            }
        }
    }
}
