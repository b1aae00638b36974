/*
 * Drives the game through scripted Session input to check the developer menu and character looks.
 * Each test opens a Session, feeds it keys, GUI clicks, frame waits and list choices, and then
 * reads the shared static game state to confirm the effect: the controlled characters, the train,
 * the save, and the log and error lists. The developer menu answers only in a development session,
 * and only after the backquote key has opened it. The look tests follow a founder's appearance
 * from the new-game screen into a saved campaign and then into a second session that reads the
 * same data path. The last test rebuilds the appearance cache from a copied sprite folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The developer menu, and appearances.</summary>
    public class DeveloperAndLooksTests
    {
        /// <summary>
        /// Takes the character behind the first controlled unit, so it is only called once a
        /// campaign or mission has put someone under control.
        /// </summary>
        static Character Founder() { return Boomtown.Game.PlayerInput.GetControlled()[0].GetCharacter(); }

        static Train.Status TrainStatus() { return Boomtown.Game.TrainManager.GetTrain().GetStatus(); }

        [Fact]
        public void DeveloperMenuRequestsATrainFlipsItsTogglesLogsAndDeclaresVictory()
        {
            // The menu needs development: true; the next test runs the same clicks without it and
            // nothing happens.
            using (var session = new Session(development: true)) {
                session.NewCampaign().Run("wait 13", "dialog No", "frames 5");
                // The train must still be stopped here, so the later Arriving status can only come
                // from the menu's request.
                Assert.Equal(Train.Status.Stopped, TrainStatus());

                // Clicks on the menu before the backquote key opens it are lost.
                session.Run("gui Declare Victory", "gui Request Train", "frames 2");
                Assert.False(Boomtown.Game.IsGameEnded);
                Assert.Equal(Train.Status.Stopped, TrainStatus());

                // The backquote key opens the menu first, and only then does Request Train take
                // effect.
                session.Run("key BackQuote", "gui Request Train", "frames 2");
                Assert.Equal(Train.Status.Arriving, TrainStatus());
                // Checking the position as well as the status shows the train actually moved,
                // beyond x = 64, and did not merely change its flag.
                Assert.True(Boomtown.Game.TrainManager.GetTrain().transform.position.x > 64f);

                // Every entry here is a toggle, and the auto-target setting is expected to read
                // false after its click. With Deathless on, a 1000-point hit leaves the founder
                // alive.
                session.Run("gui Deathless", "gui Enable Auto-Targeting", "gui Show Cover Score", "gui Debug Movement", "frames 2");
                Assert.False(Boomtown.Game.Settings.m_autoTarget);
                Founder().ApplyDamage(1000, Vector3.zero, null, DamageType.Revolver);
                Assert.False(Founder().IsDead);
                // With Debug Movement on, a move order given with the secondary button logs a line
                // of the form "[name] Moved at".
                session.Run("mouseworld 50 0 6", "buttondown Secondary", "frames 3", "buttonup Secondary", "wait 1");
                Assert.Contains(session.Log, line => line.StartsWith("[" + Founder().name + "] Moved at "));

                // A second click on Debug Movement switches the logging off again.
                session.Run("gui Debug Movement", "frames 2");
                // Records the log length so the check that follows sees only lines written after
                // the toggle; the earlier Moved line would otherwise match.
                int seen = session.Log.Count;
                session.Run("mouseworld 52 0 4", "buttondown Secondary", "frames 3", "buttonup Secondary", "wait 1");
                Assert.DoesNotContain(session.Log.Skip(seen), line => line.Contains("] Moved at "));

                // Now that the menu is open, Declare Victory ends the game, logs "Mission
                // Complete" and raises no errors.
                session.Run("gui Declare Victory", "frames 3");
                Assert.True(Boomtown.Game.IsGameEnded);
                Assert.Contains("Mission Complete", session.Log);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void OutsideADevelopmentBuildTheMenuStaysShutAndBadCommandsAreRefused()
        {
            // A default Session is not a development build, so the backquote key opens nothing and
            // the victory click is lost.
            using (var session = new Session()) {
                session.NewCampaign().Run("key BackQuote", "gui Declare Victory", "frames 3");
                Assert.False(Boomtown.Game.IsGameEnded);

                // Both commands are refused. The test expects the two refusal messages, in this
                // order, as the last two log lines.
                Boomtown.Game.Instance.Command("RequestTrain");
                Boomtown.Game.Instance.Command("Bank RequestTrain");
                Assert.Equal(new[] { "Invalid command", "Invalid command target" }, session.Log.Skip(session.Log.Count - 2));
            }
        }

        [Fact]
        public void FoundersOfBothGendersGetOutlawLooksAndTheChosenOneIsRestoredOnLoad()
        {
            // The data path is kept so that the second session loads the campaign that the first
            // one saved.
            string data;
            Appearance look;
            using (var session = new Session()) {
                data = session.DataPath;
                // Chooses the difficulty at index 1, types a gang name and confirms it with
                // Return, which brings up the founder choices.
                session.Run("frames 5", "click NewGame", "frames 2", "invoke Difficulties ListView.Select 1", "click ConfirmDifficulty", "frames 5",
                    "text GangName Red River", "key Return", "frames 10");
                var founders = Object.FindObjectOfType<NewGameScreen>().CharacterSaves;
                // Four founders are expected, one for each gender and set index 0 and 1, and each
                // carries a full sheet of head sprites.
                Assert.Equal(new[] { "Male 0", "Male 1", "Female 0", "Female 1" },
                    founders.Select(f => f.m_appearance.m_gender + " " + f.m_appearance.m_set));
                Assert.All(founders, f => Assert.Equal(Resources.SpritesPerSheet, f.m_appearance.m_headSprites.Count));

                // Founder 2 is the first female. Choosing her and an adjective starts the tutorial
                // with her as character 0.
                session.Run("invoke Founders ListViewIcons.Select 2", "wait 4", "invoke Adjective Dropdown.set_value 2", "wait 2", "frames 5");
                look = Boomtown.Game.Save.m_characters[0].m_appearance;
                Assert.Equal(Boomtown.Character.Gender.Female, look.m_gender);
                // Leaving the tutorial writes the campaign.
                session.Run("key Escape", "frames 2", "click Quit", "frames 5");
            }
            // This second session reuses the first one's data path, so its Load list holds the
            // campaign written on quit.
            using (var session = new Session(dataPath: data)) {
                session.Run("frames 5", "click LoadGame", "frames 2", "invoke Saves ListView.Select 0", "click ConfirmLoad", "frames 10");
                Appearance loaded = Boomtown.Game.Save.m_characters[0].m_appearance;
                // The fields are packed into object arrays so that a single assert compares all of
                // them at once.
                Assert.Equal(new object[] { look.m_gender, look.m_set, look.m_headId, look.m_bodyId, look.m_headHeight, look.m_leftHanded },
                    new object[] { loaded.m_gender, loaded.m_set, loaded.m_headId, loaded.m_bodyId, loaded.m_headHeight, loaded.m_leftHanded });
                List<Sprite> heads, bodies;
                // Assert.Same requires the loaded appearance to hold the very list instances that
                // the generator returns for the same gender, set, head and body ids.
                Boomtown.Game.AppearanceGenerator.GetOutlawSprites(look.m_gender, look.m_set, look.m_headId, look.m_bodyId, out heads, out bodies);
                Assert.Same(heads, loaded.m_headSprites);
                Assert.Same(bodies, loaded.m_bodySprites);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void EveryTownspersonWearsTheLookOfTheirOccupationAndUnknownOnesGetNone()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                // Every character that is not player-owned counts as a townsperson here, the
                // outlaw included.
                var folk = Object.FindObjectsOfType<Character>().Where(c => !c.IsPlayerOwned()).ToList();
                // Skip(1) drops the first declared Occupation value. Every other value must appear
                // among the folk, and no value outside them may.
                var occupations = System.Enum.GetValues(typeof(Occupation)).Cast<Occupation>().Skip(1);
                Assert.Equal(occupations.OrderBy(o => o), folk.Select(c => c.m_occupation).Distinct().OrderBy(o => o));
                // Each non-outlaw's head height comes from the lookup for its occupation. Sheriffs
                // are the only folk whose head stays on top.
                foreach (Character c in folk.Where(c => c.m_occupation != Occupation.Outlaw)) {
                    Assert.Equal(AppearanceData.HeadHeightLookup[c.m_occupation], c.m_appearance.m_headHeight);
                    Assert.Equal(c.m_occupation == Occupation.Sheriff, c.m_appearance.m_headStaysOnTop);
                }
                Character outlaw = folk.First(c => c.m_occupation == Occupation.Outlaw);
                Assert.Equal(outlaw.m_gender, outlaw.m_appearance.m_gender);
                // The error list is checked while it is still empty, because the two calls below
                // deliberately add exactly two errors.
                Assert.Empty(session.Errors);

                // Asked for a look the cache does not hold, the generator says so and gives none.
                Assert.Null(Boomtown.Game.AppearanceGenerator.Generate(Occupation.None, Boomtown.Character.Gender.Male));
                Assert.Null(Boomtown.Game.AppearanceGenerator.GenerateOutlaw(Boomtown.Character.Gender.Female, 2));
                Assert.Equal(new[] { "Error: None not found in appearance dictionary. Please regenerate cache.",
                    "Error: Error loading outlaw appearance. Please regenerate cache." }, session.Errors);
            }
        }

        [Fact]
        public void BuildAppearancesRebuildsTheCacheFromTheSpriteSheetFolders()
        {
            // The real data path is saved so the finally block can put it back.
            string shipped = Application.dataPath;
            // A fresh GUID folder keeps runs from sharing or overwriting each other's copies.
            string root = Path.Combine(Path.GetTempPath(), "boomtown-tests", System.Guid.NewGuid().ToString("N"));
            string characters = Path.Combine(root, "Resources", "Graphics", "Characters");
            foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Resources", "Graphics", "Characters"), "*", SearchOption.AllDirectories)) {
                // The source prefix is cut off each file path so that the copy keeps the same
                // relative layout under the temporary root.
                string copy = characters + file.Substring(Path.Combine(shipped, "Resources", "Graphics", "Characters").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // The editor's own files beside a sheet are not sheets.
            File.WriteAllText(Path.Combine(characters, "Banker", "Heads", "Head.png.meta"), "");
            using (var session = new Session()) {
                try {
                    // dataPath is redirected inside the try block, so the finally block restores
                    // it and deletes the temporary tree even when an assert fails.
                    Application.dataPath = root;
                    // The host's entry point runs with --build-appearances and must return exit
                    // code 0.
                    Assert.Equal(0, Host.Program.Main(new[] { "--build-appearances" }));
                    AppearanceData built;
                    using (FileStream file = File.OpenRead(Path.Combine(root, "Resources", "Appearances", "Cache.bytes"))) {
                        // The cache is read back with BinaryFormatter, because the builder wrote
                        // it as a serialized AppearanceData.
                        built = (AppearanceData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(file);
                    }
                    // 17 entries are expected, four of them outlaw sets, as the set names below
                    // list.
                    Assert.Equal(13 + 4, built.m_appearances.Count);
                    var banker = built.m_appearances.Single(a => a.m_occupation == Occupation.Banker);
                    // A head path is stored relative to Resources and without its file extension.
                    Assert.Equal(new[] { "Graphics/Characters/Banker/Heads/Head" }, banker.m_heads);
                    Assert.Equal(0.64f, banker.m_headHeight);
                    // OfType picks out the outlaw set entries from among the occupation entries.
                    var sets = built.m_appearances.OfType<AppearanceData.OutlawAppearancesCache>();
                    Assert.Equal(new[] { "Female Default", "Female Second", "Male Default", "Male Second" },
                        sets.Select(s => s.m_gender + " " + s.m_set).OrderBy(s => s));
                    // Each set's meta file gives its head height and whether the head stays on top.
                    Assert.All(sets, s => Assert.Equal(new object[] { 0.675f, false }, new object[] { s.m_headHeight, s.m_headStaysOnTop }));
                    // The builder logs a line for each body sheet it caches.
                    Assert.Contains("Created cache of Graphics/Characters/Outlaw/Male/Default/Bodies/Body", session.Log);
                }
                finally {
                    Application.dataPath = shipped;
                    // The recursive delete removes every copied file along with the folder.
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
