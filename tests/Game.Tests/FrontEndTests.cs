/*
 * Checks the front end: start-up, creating a campaign, the new-game form's name checks, loading
 * and deleting saves, and the options screen. Each test opens a Session and drives the UI by
 * object name with scripted clicks, typed text, list choices and frame waits. It then reads
 * widgets, the active scene, the files in the session's data path or the static game state. Some
 * tests seed saves directly through the game's save calls before the UI reads them. Others run a
 * second session on the first one's data path to show that values survive a restart. A new
 * campaign always goes through the same order of steps: difficulty, gang name with Return,
 * founder, then adjective.
 */
using System.IO;
using System.Linq;
using Boomtown;
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start, a new campaign, loading and deleting, options; the host's click.</summary>
    public class FrontEndTests
    {
        [Fact]
        public void StartOpensTheFrontEndWithSteamAndTicksItsTime()
        {
            using (var session = new Session()) {
                // Game time is read before the 30 frames run, so a larger value afterwards shows
                // the clock is ticking.
                float before = Frontend.Time.GetGameTime();
                session.Run("frames 30");
                Assert.NotNull(Frontend.Instance);
                // After start-up the Steam client behind Facepunch.Steamworks has an instance.
                Assert.NotNull(Facepunch.Steamworks.Client.Instance);
                Assert.NotNull(Boomtown.Game.Settings);
                Assert.True(Frontend.Time.GetGameTime() > before);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void NewCampaignSavesTheGangAndLoadsTheTutorialTown()
        {
            using (var session = new Session()) {
                session.NewCampaign("Red River");
                Assert.Equal("Rattle Crossing", SceneManager.GetActiveScene().name);

                // A new campaign holds exactly one founder tagged "Founder", 10 prospects, and a
                // single mission, Flashback.
                GameSave save = Boomtown.Game.Save;
                Assert.Equal("Red River", save.m_gang);
                Assert.Equal(Difficulty.Normal, save.m_difficulty);
                CharacterSave founder = Assert.Single(save.m_characters);
                Assert.Equal("Founder", founder.m_tag);
                Assert.Equal(10, save.m_prospects.Count);
                Assert.Equal("Flashback", Assert.Single(save.m_missions).m_name);
                Assert.Equal("Flashback", Frontend.Manifest.m_mission);
                // The manifest for the first mission lists the founder as its only agent, matched
                // by id.
                Assert.Equal(founder.m_id, Assert.Single(Frontend.Manifest.m_agents).m_id);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ChoosingTheFirstAdjectiveLoadsTheTutorialWithTheFounderTougher()
        {
            using (var session = new Session()) {
                // Here the founder at index 0 is chosen, with the adjective at index 0.
                session.Run("frames 5", "click NewGame", "frames 2", "invoke Difficulties ListView.Select 1", "click ConfirmDifficulty",
                    "frames 5", "text GangName Red River", "key Return", "frames 10", "invoke Founders ListViewIcons.Select 0", "wait 4",
                    "invoke Adjective Dropdown.set_value 0", "wait 2", "frames 5");
                Assert.Equal("Rattle Crossing", SceneManager.GetActiveScene().name);
                // That adjective is expected to leave the single founder with 25 health.
                Assert.Equal(25, Assert.Single(Boomtown.Game.Save.m_characters).m_health);
            }
        }

        [Fact]
        public void TheFirstFounderAlsoSlidesToItsPlace()
        {
            using (var session = new Session()) {
                session.Run("frames 5", "click NewGame", "frames 2", "invoke Difficulties ListView.Select 1", "click ConfirmDifficulty",
                    "frames 5", "text GangName Red River", "key Return", "frames 10", "invoke Founders ListViewIcons.Select 0", "wait 1");
                // After one wait the first founder's figure must have reached local position
                // (-540, -60, 0).
                Assert.Equal(new Vector3(-540f, -60f, 0f), Host.Program.FindObject("NewGameScreen/Founder(Clone)").transform.localPosition);
            }
        }

        [Fact]
        public void ClickOnAButtonThatCannotBePressedDoesNothing()
        {
            using (var session = new Session()) {
                // ConfirmDifficulty is clicked before any difficulty is selected, so the selection
                // screen stays up and the gang name field stays hidden.
                session.Run("frames 5", "click NewGame", "frames 2", "click ConfirmDifficulty", "frames 5");
                Assert.True(Host.Program.FindObject("DifficultySelection").activeSelf);
                Assert.False(Host.Program.FindObject("GangName").activeInHierarchy);
            }
        }

        [Fact]
        public void GangNameTooShortOrTakenShowsTheWarningAndWaits()
        {
            using (var session = new Session()) {
                // Seeds a save named Red River so that the name check later finds that name
                // already taken.
                Boomtown.Game.NewSave();
                Boomtown.Game.Save.m_gang = "Red River";
                Boomtown.Game.Save.Save();

                session.Run("frames 5", "click NewGame", "invoke Difficulties ListView.Select 1", "click ConfirmDifficulty", "frames 5");
                var screen = Object.FindObjectOfType<NewGameScreen>();
                // Host.Build.Get reads the private field named m_tip from the screen.
                var tip = Host.Build.Get<Text>(screen, "m_tip");
                var founders = Host.Program.FindObject("Founders").GetComponent<ListViewIcons>();

                // "ab" has two letters and is refused as too short; the later "Red River" is
                // refused as an existing gang.
                session.Run("text GangName ab", "key Return");
                Assert.Equal("entered name is too short", tip.text);
                session.Run("text GangName Red River", "key Return");
                Assert.Equal("Red River is an existing gang", tip.text);
                // The founder list stays empty while the name is refused.
                Assert.Equal(0, founders.GetItemsCount());

                // A new name that is long enough fills the list with its four founders.
                session.Run("text GangName Dalton Boys", "key Return");
                Assert.Equal(4, founders.GetItemsCount());
            }
        }

        [Fact]
        public void LoadOpensTheMapAndDeleteRemovesTheSave()
        {
            using (var session = new Session()) {
                foreach (string gang in new[] { "Red River", "Dalton Boys" }) {
                    Boomtown.Game.NewSave();
                    Boomtown.Game.Save.m_gang = gang;
                    // Each save's money is set to the length of its gang name, 9 for Red River and
                    // 11 for Dalton Boys, so the loaded save can be told apart.
                    Boomtown.Game.Save.m_money = gang.Length;
                    Boomtown.Game.Save.Save();
                }
                session.Run("frames 5", "click LoadGame", "frames 2");
                var saves = Host.Program.FindObject("Saves").GetComponent<ListView>();
                Assert.Equal(2, saves.GetItemsCount());

                // The Dalton Boys index is looked up in the data source rather than assumed, since
                // the list order is not fixed by the seeding.
                int dalton = saves.DataSource.IndexOf("Dalton Boys");
                session.Run("invoke Saves ListView.Select " + dalton, "click DeleteSave", "dialog Yes", "frames 2");
                // A deleted save's file is named after its gang plus ".sav", inside the session's
                // data path.
                Assert.False(File.Exists(Path.Combine(session.DataPath, "Dalton Boys.sav")));
                Assert.Equal(new[] { "Red River" }, saves.DataSource.ToArray());

                session.Run("invoke Saves ListView.Select 0", "click ConfirmLoad", "frames 10");
                Assert.Equal("Red River", Boomtown.Game.Save.m_gang);
                // Money of 9 confirms that Red River's save was the one loaded.
                Assert.Equal("Red River".Length, Boomtown.Game.Save.m_money);
                Assert.True(Object.FindObjectOfType<WorldScreen>().isActiveAndEnabled);
            }
        }

        [Fact]
        public void DeletingTheSelectedSaveDisablesConfirmAndDelete()
        {
            using (var session = new Session()) {
                Boomtown.Game.NewSave();
                Boomtown.Game.Save.m_gang = "Red River";
                Boomtown.Game.Save.Save();
                // Deleting the only save, which was also the selected one, leaves nothing
                // selected.
                session.Run("frames 5", "click LoadGame", "frames 2", "invoke Saves ListView.Select 0", "click DeleteSave", "dialog Yes", "frames 2");
                Assert.False(Host.Program.FindObject("ConfirmLoad").GetComponent<Button>().interactable);
                Assert.False(Host.Program.FindObject("DeleteSave").GetComponent<Button>().interactable);
            }
        }

        [Fact]
        public void OptionsAreWrittenAndReadBackAtTheNextStart()
        {
            string data;
            using (var session = new Session()) {
                data = session.DataPath;
                // The slider and toggle setters are invoked directly, and then Apply writes
                // settings.xml to the data path.
                session.Run("frames 5", "click Options", "frames 2",
                    "invoke MusicVolume Slider.set_value 0.25", "invoke EdgeScrolling Toggle.set_isOn false",
                    "click ApplyOptions", "frames 2");
                Assert.True(File.Exists(Path.Combine(data, "settings.xml")));
            }
            // A new session on the same data path reads the file back at start.
            using (var session = new Session(dataPath: data)) {
                Assert.Equal(0.25f, Boomtown.Game.Settings.m_musicVolume);
                Assert.False(Boomtown.Game.Settings.m_edgeScrolling);
            }
        }

        [Fact]
        public void ApplyKeepsAScreenSizeThatTheListDoesNotOffer()
        {
            using (var session = new Session()) {
                // Sets a 2560x1440 screen before opening options, and Apply must not replace it
                // with a size from the list.
                Screen.SetResolution(2560, 1440, true);
                try {
                    session.Run("frames 5", "click Options", "frames 2", "click ApplyOptions", "frames 2");
                    Assert.Equal(new[] { 2560, 1440 }, new[] { Screen.width, Screen.height });
                }
                finally {
                    // The finally block resets the screen to 1920x1080 even when the assert fails.
                    Screen.SetResolution(1920, 1080, true);
                }
            }
        }
    }
}
