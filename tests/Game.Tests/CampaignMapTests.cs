/*
 * Drives the front end through a Session with scripted commands, then checks what the scene shows:
 * the town map and its mission list, the briefing text, the outfitting panel with its weapon
 * inventory and slots, launching a town, and the stats view. Load builds and writes a campaign
 * save, then loads it from the title screen, so every test but the last starts on the map with the
 * same gang; the last starts a mission directly. Objects are found by name with
 * Host.Program.FindObject, and screen fields are read by name with Host.Build.Get. The using block
 * around each session disposes it at the end of the test.
 */
using System.Linq;
using Boomtown;
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The campaign map and briefing, the outfitter and launch, the stats view.</summary>
    public class CampaignMapTests
    {
        /// <summary>
        /// A session with a campaign made through the game's own calls, loaded from the title:
        /// notoriety 3 (bounty 3000), two members, the ten prospects; in Rattle Crossing Flashback
        /// won with gold and High Noon Heist open while Rivalry Shootout, before it in the town, is
        /// not in the save; in Dry Gulch Nearly Separated (two agents) open and Muddy Job locked
        /// (notoriety 4).
        /// </summary>
        internal static Session Load(int money = 1500)
        {
            // The session is made before any Boomtown.Game call and is not disposed here: the
            // Session that Run returns at the end goes to the caller's using block.
            var session = new Session();
            Boomtown.Game.NewSave();
            GameSave save = Boomtown.Game.Save;
            save.m_gang = "Red River";
            save.m_bounty = 3000;
            // Every test in this file keeps the default of 1500.
            save.m_money = money;
            for (int i = 0; i < 2; i++) {
                // m_gender is never set, so the name and look are generated for whatever gender a
                // new CharacterSave starts with.
                var member = new CharacterSave { m_cost = 1000, m_perks = Boomtown.Game.GeneratePerks() };
                member.m_name = Boomtown.Game.NameGenerator.Generate(member.m_gender);
                member.m_appearance = Boomtown.Game.AppearanceGenerator.GenerateOutlaw(member.m_gender);
                save.m_characters.Add(member);
            }
            // The recruiting test later clicks OutlawTemplate(Clone)#2, so it needs at least three
            // of these prospects on the recruit screen.
            Boomtown.Game.GenerateProspects();
            var flashback = new MissionSave { m_name = "Flashback", m_completed = true, m_receivedMedal = Medal.Gold };
            // These 200 seconds come back on the map as "Fastest Time: 3:20", three minutes and
            // twenty seconds, which the first test checks.
            flashback.m_results.Add(new MissionResults { m_time = 200f, m_medal = Medal.Gold });
            save.m_missions.Add(flashback);
            // These are added only by name, so all three are uncompleted with no medal. In the
            // tests, High Noon Heist is index 1 of Rattle Crossing's list, and Nearly Separated
            // and Muddy Job are indexes 0 and 1 of Dry Gulch's list.
            foreach (string name in new[] { "High Noon Heist", "Nearly Separated", "Muddy Job" }) {
                save.m_missions.Add(new MissionSave { m_name = name });
            }
            // The save is written before the title screen loads it, so the tests go through the
            // load path rather than only using the save already held in Boomtown.Game.
            save.Save();
            // Index 0 of the Saves list is taken to be this save, and every test's own commands
            // follow after this load.
            return session.Run("frames 5", "click LoadGame", "frames 2", "invoke Saves ListView.Select 0", "click ConfirmLoad", "frames 10");
        }

        /// <summary>
        /// Looked up again on every read rather than kept, so it finds the WorldScreen present at
        /// that moment, or null if there is none.
        /// </summary>
        static WorldScreen World { get { return Object.FindObjectOfType<WorldScreen>(); } }

        /// <summary>
        /// Returns the current string of the Text held in the named WorldScreen field; the field is
        /// named by a string, so renaming it fails only when a test runs.
        /// </summary>
        static string Text(string field) { return Host.Build.Get<Text>(World, field).text; }

        [Fact]
        public void MapListsTheTownsMissionsAndTheLockedOneIsRefused()
        {
            using (var session = Load()) {
                Assert.True(Host.Program.FindObject("RattleCrossing").GetComponent<Button>().interactable);
                Assert.False(Host.Program.FindObject("CopperCreek").GetComponent<Button>().interactable);

                session.Run("pointer RattleCrossing click", "wait 1");
                // The same ListViewIcons is read again after switching to Dry Gulch, so the test
                // relies on the list being refilled in place rather than replaced by a new
                // component.
                var missions = Host.Program.FindObject("Missions").GetComponent<ListViewIcons>();
                // Only two names are expected, so a town mission with no entry in the save must
                // not appear in the list.
                Assert.Equal(new[] { "Flashback", "High Noon Heist" }, missions.DataSource.Select(m => m.Name));
                Assert.Equal(Frontend.Icons.GoldMedal, missions.DataSource[0].Icon);
                Assert.Equal(Frontend.Icons.UnlockedMission, missions.DataSource[1].Icon);
                // HighlightMission takes an index into the listed missions; 0 is Flashback, the
                // one with a recorded time.
                session.Run("invoke WorldScreen WorldScreen.HighlightMission 0");
                Assert.Contains("Fastest Time: 3:20", Text("m_missionBests"));

                // In Dry Gulch, index 1 is Muddy Job. It is highlighted first so the briefing
                // fields show it, and then selecting it must be refused.
                session.Run("pointer WorldBack click", "wait 1", "pointer DryGulch click", "wait 1",
                    "invoke WorldScreen WorldScreen.HighlightMission 1", "invoke Missions ListViewIcons.Select 1", "frames 2");
                Assert.Equal(Frontend.Icons.LockedMission, missions.DataSource[1].Icon);
                Assert.Equal("Muddy Job", Text("m_missionName"));
                // A bounty of 3000 gives notoriety 3, one short of the 4 this mission asks for.
                Assert.Contains("gang notoriety 4", Text("m_missionRewards"));
                // A value of -1 means the click left nothing selected, and the outfitting panel
                // did not open.
                Assert.Equal(-1, missions.SelectedIndex);
                Assert.False(Host.Program.FindObject("Outfitting").activeSelf);
                // Checked last, so it covers every step above it in this test.
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void BriefingAndManifestTakeTheListedMissionWhenAnEarlierOneIsNotInTheSave()
        {
            using (var session = Load()) {
                // Index 1 is the second listed mission. With Rivalry Shootout absent it must be
                // High Noon Heist, not the town's second mission.
                session.Run("pointer RattleCrossing click", "wait 1", "invoke WorldScreen WorldScreen.HighlightMission 1");
                Assert.Equal("High Noon Heist", Text("m_missionName"));
                session.Run("invoke Missions ListViewIcons.Select 1", "frames 2");
                // Selecting a mission writes its name into Frontend.Manifest and opens the
                // outfitting panel.
                Assert.Equal("High Noon Heist", Frontend.Manifest.m_mission);
                Assert.True(Host.Program.FindObject("Outfitting").activeSelf);
            }
        }

        [Fact]
        public void OutfitterPlaysOnlyWhenEveryMemberIsArmedAndLaunchesTheTown()
        {
            using (var session = Load()) {
                // Nearly Separated needs both members. Both are chosen, but only the first is
                // armed, by dragging a weapon to slot 0, so Play must not leave the Frontend scene
                // yet.
                session.Run("pointer DryGulch click", "wait 1", "invoke Missions ListViewIcons.Select 0", "frames 2",
                    "invoke Toggle#0 Toggle.set_isOn true", "invoke Toggle#1 Toggle.set_isOn true", "frames 1",
                    "invoke Weapon(Clone)#0 ListViewIconsDragSupport.DragTo @WeaponSlot#0 null", "frames 2",
                    "pointer Play click", "frames 2");
                Assert.Equal("Frontend", SceneManager.GetActiveScene().name);

                // The rifle goes to the unarmed member by right-click, and Play launches.
                session.Run("pointer Weapon(Clone)#1 down right", "frames 2", "pointer Play click", "frames 10");
                Assert.Equal("Dry Gulch", SceneManager.GetActiveScene().name);
                Assert.Equal("Nearly Separated", Frontend.Manifest.m_mission);
                // m_weapon holds 0 and 1 in agent order, so each member carries a different
                // weapon, and the agent ids follow the order of members in the save.
                Assert.Equal(new[] { 0, 1 }, Frontend.Manifest.m_agents.Select(a => a.m_weapon));
                Assert.Equal(Boomtown.Game.Save.m_characters.Select(c => c.m_id), Frontend.Manifest.m_agents.Select(a => a.m_id));
            }
        }

        [Fact]
        public void ARifleInASlotPlaysTheRifleSound()
        {
            using (var session = Load()) {
                // Only the first member is chosen, and the third inventory entry is right-clicked
                // before anything else has been taken from the inventory.
                session.Run("pointer DryGulch click", "wait 1", "invoke Missions ListViewIcons.Select 0", "frames 2",
                    "invoke Toggle#0 Toggle.set_isOn true", "frames 1", "pointer Weapon(Clone)#2 down right", "frames 1");
                FrontendMusicController music = Frontend.Instance.Music;
                // This checks that some AudioSource under the music controller holds the clip from
                // its m_rifleSlot field; it does not check that the source is playing.
                Assert.Contains(music.GetComponentsInChildren<AudioSource>(), a => a.clip == Host.Build.Get<AudioClip>(music, "m_rifleSlot"));
            }
        }

        [Fact]
        public void RecruitingWhileOutfittingReturnsTheWeaponsAndPlayWaits()
        {
            using (var session = Load()) {
                // Both members are armed here as in the launch test, so Play is enabled before
                // recruiting.
                session.Run("pointer DryGulch click", "wait 1", "invoke Missions ListViewIcons.Select 0", "frames 2",
                    "invoke Toggle#0 Toggle.set_isOn true", "invoke Toggle#1 Toggle.set_isOn true", "frames 1",
                    "invoke Weapon(Clone)#0 ListViewIconsDragSupport.DragTo @WeaponSlot#0 null", "frames 2",
                    "pointer Weapon(Clone)#1 down right", "frames 2");
                var play = Host.Program.FindObject("Play").GetComponent<Button>();
                Assert.True(play.interactable);

                // Recruits the third listed prospect from the lineup screen while the mission is
                // being outfitted.
                session.Run("pointer LineupButton click", "wait 1", "pointer GoRecruit click", "wait 1",
                    "pointer OutlawTemplate(Clone)#2 click", "wait 1", "pointer Recruit click", "wait 2");
                Assert.Equal(3, Boomtown.Game.Save.m_characters.Count);
                var inventory = Host.Program.FindObject("Inventory").GetComponent<ListViewIcons>();
                // The names are sorted before comparing, so the order in which the weapons came
                // back does not matter; all three are in the inventory again.
                Assert.Equal(new[] { "Revolver", "Revolver", "Rifle" }, inventory.DataSource.Select(w => w.Name).OrderBy(n => n));
                // Play turns off once the weapons are back in the inventory.
                Assert.False(play.interactable);
            }
        }

        [Fact]
        public void TheInventoryIsDimmedWhileNoMemberIsChosen()
        {
            using (var session = Load()) {
                session.Run("pointer DryGulch click", "wait 1", "invoke Missions ListViewIcons.Select 0", "frames 2");
                // The label is read from the OutfittingPanel field by name, and its color is
                // compared with exact Frontend.Colors values.
                var label = Host.Build.Get<Text>(Object.FindObjectOfType<OutfittingPanel>(), "m_weaponInventoryLabel");
                Assert.Equal(Frontend.Colors.LightDisabledText, label.color);
                session.Run("invoke Toggle#0 Toggle.set_isOn true", "frames 1");
                Assert.Equal(Frontend.Colors.LightActiveText, label.color);
                session.Run("invoke Toggle#0 Toggle.set_isOn false", "frames 1");
                Assert.Equal(Frontend.Colors.LightDisabledText, label.color);
            }
        }

        [Fact]
        public void RightClickOnASlotReturnsItsWeaponToTheInventory()
        {
            using (var session = Load()) {
                // This is High Noon Heist in Rattle Crossing. Only the first member is chosen, and
                // that member gets the second inventory weapon by right-click, with no frame step
                // between the toggle and the click.
                session.Run("pointer RattleCrossing click", "wait 1", "invoke Missions ListViewIcons.Select 1", "frames 2",
                    "invoke Toggle#0 Toggle.set_isOn true", "pointer Weapon(Clone)#1 down right", "frames 2");
                var inventory = Host.Program.FindObject("Inventory").GetComponent<ListViewIcons>();
                // That leaves only the Revolver, and Play is enabled with one armed member chosen.
                Assert.Equal(new[] { "Revolver" }, inventory.DataSource.Select(w => w.Name));
                Assert.True(Host.Program.FindObject("Play").GetComponent<Button>().interactable);

                session.Run("pointer WeaponSlot down right", "frames 2");
                // Compared unsorted, so the returned Shotgun must come back after the Revolver.
                Assert.Equal(new[] { "Revolver", "Shotgun" }, inventory.DataSource.Select(w => w.Name));
                Assert.False(Host.Program.FindObject("Play").GetComponent<Button>().interactable);
            }
        }

        [Fact]
        public void StatsViewOpensAndClosesFromTheMap()
        {
            using (var session = Load()) {
                session.Run("pointer StatsButton click", "frames 2");
                // activeInHierarchy is used, so the check also fails when a parent of StatsBack is
                // inactive.
                Assert.True(Host.Program.FindObject("StatsBack").activeInHierarchy);
                session.Run("pointer StatsBack click", "frames 2");
                Assert.False(Host.Program.FindObject("StatsBack").activeInHierarchy);
                // Back is on the map again: it leaves for the title.
                session.Run("pointer WorldBack click", "frames 2");
                // NewGame being active shows that the title screen is up again.
                Assert.True(Host.Program.FindObject("NewGame").activeInHierarchy);
            }
        }

        [Fact]
        public void StatsViewShowsTheKillsSavedByAMission()
        {
            // There is no Load here: the mission starts directly, without going through the title
            // screen and the map.
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("key Space", "frames 2");
                Boomtown.Character player = Boomtown.Game.PlayerInput.GetPlayers().First();
                // First throws if no outlaw outside the player's gang is present. The single kill
                // asserted later relies on 1000 damage killing that outlaw, with the kill credited
                // to the player's character.
                Object.FindObjectsOfType<Boomtown.Character>().First(c => c.m_occupation == Occupation.Outlaw && !c.IsPlayerOwned())
                    .ApplyDamage(1000, Vector3.zero, player, DamageType.Revolver);
                // The stats are opened only after the mission has been left, so they show what the
                // mission saved.
                session.Run("frames 1", "wait 20", "key Space", "frames 10", "pointer StatsButton click", "frames 2");
                string stats = Host.Program.FindObject("Stats").GetComponent<Text>().text;
                Assert.StartsWith("Kills: 1\n", stats);
                // In the expected text the full name is followed by a closing bold tag, then a
                // line break, then two spaces between the kill and death counts; any change to
                // that layout breaks the test.
                Assert.Contains(player.m_save.m_name.GetFullName() + "</b>\nKills: 1  Deaths: 0", stats);
            }
        }
    }
}
