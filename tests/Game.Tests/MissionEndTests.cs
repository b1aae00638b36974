/*
 * Checks how missions end: declared or earned victory, defeat with restart or quit, the pause and
 * help screens, and the final permadeath mission. Each test starts a campaign or a mission through
 * Session, scripts input and waits, and then reads screen visibility from CanvasGroup alpha. It
 * also reads the time scale, the active scene, the static game state and the save reloaded from
 * disk. Kill delivers a lethal hit, optionally crediting a dealer, so that results and killed
 * markers follow. The victory screens accept input only after their summary has played, which is
 * why the scripts wait before pressing keys.
 */
using System.Linq;
using Boomtown;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Victory, defeat with restart and quit, pause and help, the campaign's end.</summary>
    public class MissionEndTests
    {
        /// <summary>
        /// An alpha of 1 means the screen is shown and 0 means it is hidden, as these asserts use
        /// it.
        /// </summary>
        static float Alpha(string name) { return Host.Program.FindObject(name).GetComponent<CanvasGroup>().alpha; }

        static Character Player(int index = 0) { return Boomtown.Game.PlayerInput.GetControlled()[index].GetCharacter(); }

        /// <summary>
        /// 1000 damage is used as a certain kill; a null dealer means no one is credited.
        /// </summary>
        static void Kill(Character victim, Character dealer)
        {
            victim.ApplyDamage(1000, Vector3.zero, dealer, DamageType.Revolver);
        }

        [Fact]
        public void DeclaredVictoryShowsResultsSavesProgressAndAnyKeyReturnsToTheMap()
        {
            using (var session = new Session(development: true)) {
                // Opens the developer menu before declaring victory, since the menu ignores clicks
                // until it is open.
                session.NewCampaign().Run("wait 2", "key BackQuote", "frames 2", "gui Declare Victory", "wait 3");
                CharacterSave founder = Boomtown.Game.Save.m_characters[0];
                int xp = founder.m_xp;
                MissionResults results = Boomtown.Game.State.MissionResults;
                // A declared victory is expected to give a Gold medal, 1000 bounty, 100 xp and 250
                // money.
                Assert.Equal(new object[] { Medal.Gold, 1000, 100, 250 }, new object[] { results.m_medal, results.m_bounty, results.m_xp, results.m_money });
                Assert.Equal(1f, Alpha("VictoryScreen"));

                // A key before the summary has played is ignored.
                session.Run("key Return", "frames 2");
                Assert.Equal("Rattle Crossing", SceneManager.GetActiveScene().name);

                session.Run("wait 15");
                // After the summary the founder has gained exactly the 100 xp from the results.
                Assert.Equal(xp + 100, founder.m_xp);
                // Return now leads back to the front end with the world map shown and time running
                // at scale 1.
                session.Run("key Return", "frames 5");
                Assert.Equal("Frontend", SceneManager.GetActiveScene().name);
                Assert.True(Object.FindObjectOfType<WorldScreen>().gameObject.activeInHierarchy);
                Assert.Equal(1f, UnityEngine.Time.timeScale);

                GameSave saved = SaveSystem.LoadGame("Red River");
                // Flashback is saved as completed with Gold, and Rivalry Shootout is listed but
                // not completed.
                Assert.Equal(new[] { "Flashback:True:Gold", "Rivalry Shootout:False:None" },
                    saved.m_missions.Select(m => m.m_name + ":" + m.m_completed + ":" + m.m_receivedMedal));
                // Bounty, money, the founder's xp and a mission count of 1 must all be on disk.
                Assert.Equal(new[] { 1000, 250, xp + 100, 1 }, new[] { saved.m_bounty, saved.m_money, saved.m_characters[0].m_xp, saved.m_characters[0].m_missions });
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void KillingTheTargetWinsAndTheCardRanksUpAcrossTheThreshold()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("key Space", "wait 1");
                CharacterSave member = Player().m_save;
                // 2950 xp sits 50 below the rank Four threshold, so the Gold reward crosses it.
                member.m_xp = 2950;
                // The four traits are summed before the rank up to measure its gain.
                int traits = member.m_health + member.m_accuracy + member.m_dexterity + member.m_evasion;
                Kill(Object.FindObjectsOfType<Character>().First(c => c.name.StartsWith("Outlaw ")), Player());
                session.Run("wait 16");

                // Gold gives 120 xp: 50 finish rank Three, 70 go into rank Four.
                Assert.Equal(3070, member.m_xp);
                Assert.Equal(CharacterSave.Assessor.Rank.Four, member.Assess.CurrentRank);
                // The rank up adds 40 in total across the four traits.
                Assert.Equal(traits + 40, member.m_health + member.m_accuracy + member.m_dexterity + member.m_evasion);
                Assert.Equal(1f, Alpha("RankIncrease#0"));
                var card = Host.Program.FindObject("Participant(Clone)").GetComponent<VictoryParticipant>();
                var bar = Host.Build.Get<UIWidgets.Progressbar>(card, "m_xpGain");
                // The card's bar shows the 70 xp carried into rank Four, against 5000.
                Assert.Equal(new[] { 70, 5000 }, new[] { bar.Value, bar.Max });
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void DefeatIgnoresPauseThenRestartReloadsAndQuitReturnsToTheMap()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("key Space", "wait 1");
                Kill(Player(), null);
                // Escape after the defeat does not open the pause menu.
                session.Run("wait 3", "key Escape", "frames 2");
                Assert.Equal(1f, Alpha("DefeatScreen"));
                Assert.Equal(0f, Alpha("PauseMenu"));

                // Restart reloads the same town with the game running again and the player alive.
                session.Run("click Restart", "frames 5");
                Assert.Equal("Rattle Crossing", SceneManager.GetActiveScene().name);
                Assert.False(Boomtown.Game.IsGameEnded);
                Assert.False(Player().IsDead);
                Assert.Equal(0f, Alpha("DefeatScreen"));

                session.Run("key Space", "wait 1", "click Quit", "frames 5");
                Assert.True(Object.FindObjectOfType<WorldScreen>().gameObject.activeInHierarchy);
                // Quitting after the defeat leaves no mission marked completed in the saved
                // campaign.
                Assert.False(SaveSystem.LoadGame("Test Gang").m_missions.Any(m => m.m_completed));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void EscapePausesAndResumesAndHelpShowsFigureTextAndTheManualPrompt()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                // Paused in tactics mode, the pause menu leaves time paused when it closes.
                session.Run("key Escape", "frames 2", "key Escape", "frames 2");
                Assert.Equal(0f, UnityEngine.Time.timeScale);

                // Once time runs again, Escape opens the pause menu, hides the HUD and sets time
                // to 0; a second Escape reverses all three.
                session.Run("key Space", "frames 2", "key Escape", "wait 1");
                Assert.Equal(new[] { 1f, 0f, 0f }, new[] { Alpha("PauseMenu"), Alpha("HUD"), UnityEngine.Time.timeScale });
                Assert.True(Boomtown.Game.PlayerInput.m_paused);
                session.Run("key Escape", "wait 1");
                Assert.Equal(new[] { 0f, 1f, 1f }, new[] { Alpha("PauseMenu"), Alpha("HUD"), UnityEngine.Time.timeScale });

                // F1 opens help, which stops time, and pointing at the lawman figure fills in its
                // text.
                session.Run("key F1", "wait 1", "pointer HelpLawman enter");
                var text = Host.Build.Get<TMPro.TMP_Text>(Boomtown.Game.UI.HelpScreen, "m_characterHelpText");
                Assert.StartsWith("Sheriffs, deputies", text.text);
                Assert.Equal(new[] { 1f, 0f }, new[] { Alpha("HelpScreen"), UnityEngine.Time.timeScale });
                // Leaving the figure restores the default prompt. Manual asks for confirmation,
                // and Yes logs an OpenURL to the instructions file; Escape then closes help with
                // time at 1.
                session.Run("pointer HelpLawman exit", "click Manual", "frames 2", "dialog Yes", "key Escape", "wait 1");
                Assert.Equal("Point at a figure to learn who they are.", text.text);
                Assert.Contains(session.Log, line => line.StartsWith("OpenURL file://") && line.EndsWith("/StreamingAssets/instructions.html"));
                Assert.Equal(new[] { 0f, 1f }, new[] { Alpha("HelpScreen"), UnityEngine.Time.timeScale });
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheManualThatHelpOpensIsThere()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("key F1", "wait 1", "click Manual", "frames 2", "dialog Yes");
                string url = session.Log.Single(line => line.StartsWith("OpenURL file://"));
                Assert.True(System.IO.File.Exists(url.Substring("OpenURL file://".Length)), url);
            }
        }

        [Fact]
        public void FinalMissionWithPermadeathEndsWithTheGangAndVictimsThenTheTitle()
        {
            using (var session = new Session()) {
                session.StartMission("Ultimatum", agents: 4);
                // Permadeath is switched on after the mission has started.
                Boomtown.Game.Save.m_permadeath = true;
                session.Run("key Space", "wait 1");
                Character victim = Object.FindObjectsOfType<Character>().First(c => c.name.StartsWith("Banker "));
                // The banker is killed by player 1 so that the end screen has a victim to name.
                Kill(victim, Player(1));
                CharacterSave fallen = Player(0).m_save;
                Kill(Player(0), null);
                Boomtown.Game.Instance.ForceVictory();
                session.Run("wait 25");
                // With permadeath the fallen founder moves to m_inactive, leaving 3 of the 4
                // characters.
                Assert.Equal(new[] { fallen }, Boomtown.Game.Save.m_inactive);
                Assert.Equal(3, Boomtown.Game.Save.m_characters.Count);
                var cards = Object.FindObjectsOfType<VictoryParticipant>().Where(card => card.name == "Participant(Clone)");
                // Only one card, the fallen member's, shows the killed marker.
                Assert.Single(cards, card => Host.Build.Get<GameObject>(card, "m_killed").activeSelf);

                // The end screen ignores Escape until the gang has been shown.
                session.Run("key Return", "wait 2", "key Escape", "frames 2");
                var end = Boomtown.Game.UI.EndScreen;
                // All four agents stand in the end lineup, the fallen one included.
                Assert.Equal(4, Object.FindObjectsOfType<LineupAnimator>().Count(figure => figure.name == "OutlawTemplate(Clone)"));
                Assert.Contains(victim.m_name.First, Host.Build.Get<TMPro.TMP_Text>(end, "m_victims").text);
                session.Run("wait 12");
                // After the gang is shown, the end sequence moves on to the Fort Harrow scene.
                Assert.Equal("Fort Harrow", SceneManager.GetActiveScene().name);
                // Escape held for the whole wait returns to the title with New Game shown and
                // Ultimatum saved as completed.
                session.Run("keydown Escape", "wait 8", "keyup Escape");
                Assert.Equal("Frontend", SceneManager.GetActiveScene().name);
                Assert.True(Host.Program.FindObject("NewGame").activeInHierarchy);
                Assert.Contains(SaveSystem.LoadGame("Test Gang").m_missions, m => m.m_name == "Ultimatum" && m.m_completed);
                Assert.Empty(session.Errors);
            }
        }
    }
}
