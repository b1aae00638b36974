/*
 * Drives whole missions through a scripted Session and checks how play starts: booting from the
 * campaign map, the pre-game tactics pause, selecting and ordering the gang, the camera, and the
 * HUD cards, perk buttons and objective timer. Each test opens a Session in a using block and
 * feeds it command strings through Run: keys, mouse moves, buttons, frames and waits. It then
 * reads live state through the static helpers. The helpers hold nothing and look everything up
 * again from Boomtown.Game or the scene on each call, so they always see the mission the current
 * session loaded. Most tests end by asserting the session logged no errors.
 */
using System.Linq;
using Boomtown;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A mission boots from the manifest; leaving tactics mode begins play
    /// and the clock; the gang is selected and ordered and the camera moves; the HUD.
    /// </summary>
    public class MissionStartTests
    {
        /// <summary>
        /// Read again on every call so it follows whichever mission is running, never a game from
        /// an earlier test.
        /// </summary>
        static PlayerInput Input { get { return Boomtown.Game.PlayerInput; } }

        /// <summary>
        /// Members come from the values of GetControlled in enumeration order, and the tests treat
        /// that order as members 0, 1, 2, so Gang[0] is the first spawned member.
        /// </summary>
        static PlayerController[] Gang { get { return Input.GetControlled().Values.ToArray(); } }

        /// <summary>
        /// Indices from GetIndex for the selected members, in gang order, so a check such as {0, 2}
        /// compares ordered arrays; an empty array means nobody is selected.
        /// </summary>
        static int[] Selected { get { return Gang.Where(c => c.IsSelected).Select(c => c.GetIndex()).ToArray(); } }

        /// <summary>
        /// The start tests expect (45, 20, 6): height 20, and x midway between the spawns at 44 and
        /// 46.
        /// </summary>
        static Vector3 Camera { get { return UnityEngine.Camera.main.transform.position; } }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // Camera moves and screen-to-world conversions rarely land on exact floats, so 0.01
            // units is tolerated; the message prints both vectors when it fails.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
        }

        /// <summary>
        /// Drops alpha so ammo colour checks compare only the hue while the text may be fading.
        /// </summary>
        static Vector3 Rgb(Color color) { return new Vector3(color.r, color.g, color.b); }

        /// <summary>
        /// Casts a screen pixel to depth 20, the camera height the tests assert. Comparing the
        /// point under a pixel before and after a zoom or drag shows whether that ground point
        /// stayed pinned.
        /// </summary>
        static Vector3 Under(float x, float y) { return UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(x, y, 20f)); }

        /// <summary>A serialized field of the component of the named object that has it.</summary>
        static T Field<T>(string owner, string field)
        {
            // The component that owns the field is not known, so every MonoBehaviour on the object
            // is tried in turn.
            foreach (MonoBehaviour component in Host.Program.FindObject(owner).GetComponents<MonoBehaviour>()) {
                object value = null;
                try {
                    // A component without the field raises MissingFieldException; it is caught so
                    // the search goes on to the next component.
                    value = Host.Build.Get<object>(component, field);
                }
                catch (System.MissingFieldException) {
                }
                // A field that holds null or another type is passed over too, so the first
                // component whose value is a T wins.
                if (value is T) {
                    return (T)value;
                }
            }
            throw new System.MissingFieldException(owner, field);
        }

        static SpriteRenderer Marker(int index)
        {
            // The true argument includes inactive renderers, because a marker may be hidden when
            // it is looked up; index n picks the nth match in FindObjectsOfType order, which the
            // tests treat as member n's marker.
            return Object.FindObjectsOfType<SpriteRenderer>(true).Where(r => r.name == "Destination Marker").ElementAt(index);
        }

        /// <summary>Holds the right button over a world point: the order is given while it is held.</summary>
        static string[] Order(float x, float z)
        {
            // Example: Order(40, 8) moves the mouse over world (40, 0, 8), waits a frame so the
            // hover registers, presses Secondary, holds it for three frames, releases, and waits
            // one more frame before the caller's asserts run.
            return new[] { "mouseworld " + x + " 0 " + z, "frames 1", "buttondown Secondary", "frames 3", "buttonup Secondary", "frames 1" };
        }

        [Fact]
        public void MissionBootsTheOutfittedGangAtThePlayerSpawnsWithItsTraitsTalentsAndWeapons()
        {
            // Starts from the campaign map rather than StartMission, so the whole frontend path
            // runs before the mission scene loads.
            using (var session = CampaignMapTests.Load()) {
                CharacterSave first = Boomtown.Game.Save.m_characters[0];
                // The first save gets XP, stats and four perks so the asserts below can follow
                // each of them into the spawned Character.
                first.GiveXP(3000);
                first.m_health = 40;
                first.m_accuracy = 30;
                first.m_dexterity = 20;
                first.m_evasion = 10;
                first.m_perks = new[] { "Remedy", "Eagle Eye", "Knife Throw", "Fortify" };
                Boomtown.Game.Save.m_characters[1].m_perks = new[] { "Pocket Sand", "Remedy", "Knife Throw", "Fortify" };
                // Clicks the town, picks mission 0, switches on two recruit toggles, drags the
                // first weapon into slot 0, right-clicks the second, presses Play, and allows ten
                // frames for the scene to load.
                session.Run("pointer DryGulch click", "wait 1", "invoke Missions ListViewIcons.Select 0", "frames 2",
                    "invoke Toggle#0 Toggle.set_isOn true", "invoke Toggle#1 Toggle.set_isOn true", "frames 1",
                    "invoke Weapon(Clone)#0 ListViewIconsDragSupport.DragTo @WeaponSlot#0 null", "frames 2",
                    "pointer Weapon(Clone)#1 down right", "frames 2", "pointer Play click", "frames 10");

                Assert.Equal("Dry Gulch", SceneManager.GetActiveScene().name);
                Character[] gang = Gang.Select(c => c.GetCharacter()).ToArray();
                // Members stand on the two player spawns, two units apart along x, in gang order.
                Assert.Equal(new[] { new Vector3(44f, 0f, 6f), new Vector3(46f, 0f, 6f) }, gang.Select(c => c.GetPosition()));
                Assert.Equal(new[] { "Revolver", "Rifle" }, gang.Select(c => c.Weapon.GetName()));
                // The first member is tied to the first save entry, so XP and stats come from it.
                Assert.Equal(first, gang[0].m_save);
                // The expected 140 is scaled by the difficulty's friendly health scale and
                // rounded; a scale of 0.5 would expect 70.
                Assert.Equal(Mathf.RoundToInt(140 * Boomtown.Game.Difficulty.m_friendlyHealthScale), gang[0].GetMaxHealth());
                // The save holds whole percentages and the Character holds fractions: an accuracy
                // of 30 becomes 0.3.
                Assert.Equal(new[] { 30 * 0.01f, 20 * 0.01f, 10 * 0.01f }, new[] { gang[0].m_accuracy, gang[0].m_dexterity, gang[0].m_evasiveness });
                // Only as many perks as the assessment unlocks at this XP carry over, in the
                // save's order, so Take cuts the four perks down to that count.
                Assert.Equal(first.m_perks.Take(first.Assess.UnlockedPerks), gang[0].Perks.Select(p => p.GetName()));

                // Each townsperson not due on a train is there, with its occupation's brain.
                Character[] folk = Database<Character>.Dump().Where(c => !c.IsPlayerOwned()).ToArray();
                // Every spawn flagged SpawnsOnGameStart gives exactly one non-player character,
                // and unflagged spawns give none at start.
                Assert.Equal(Object.FindObjectsOfType<CharacterSpawn>().Count(spawn => spawn.SpawnsOnGameStart), folk.Length);
                // A controller's type name is the occupation plus Controller; a Marshal, for
                // example, is driven by a MarshalController.
                Assert.All(folk, c => Assert.Equal(c.m_occupation + "Controller", c.Controller.GetType().Name));

                // The active rows of the objective list show the mission's objective descriptions,
                // in the same order.
                Assert.Equal(Boomtown.Game.Mission.Objectives.Select(o => o.Description),
                    Object.FindObjectsOfType<UIWidgets.ListViewIconsItemComponent>().Where(r => r.gameObject.activeInHierarchy).Select(r => r.Text.text));
                Assert.Equal("Dry Gulch", Host.Program.FindObject("TownName").GetComponent<TMP_Text>().text);
                Assert.Equal("Population " + folk.Length, Host.Program.FindObject("Population").GetComponent<TMP_Text>().text);
                Assert.Equal(new Vector3(45f, 20f, 6f), Camera);
                // The mission opens in pre-game tactics mode with the clock paused and the whole
                // gang selected.
                Assert.True(Boomtown.Game.IsPreGame && Input.IsInTacticsMode() && Boomtown.Game.Time.IsPaused());
                Assert.Equal(new[] { 0, 1 }, Selected);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void LeavingTacticsTheFirstTimeBeginsPlayAndTheClockWhichTacticsModePauses()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                var town = Host.Program.FindObject("TownName").GetComponent<TMP_Text>();
                var population = Host.Program.FindObject("Population").GetComponent<TMP_Text>();
                var vignette = UnityEngine.Camera.main.GetComponent<CameraFilterPack_TV_Vignetting>();
                var fog = UnityEngine.Camera.main.GetComponent<Desaturate>();
                // The pre-game text is fetched with Field because the component that holds it is
                // not named.
                var preGame = Field<TMP_Text>("TacticalHUD", "m_preGameText");
                float start = Boomtown.Game.Time.GetGameTime();
                bool fired = false;
                // A one-second timer is set during the pause; it must not fire while tactics mode
                // holds the clock, and it must have fired after three seconds of play.
                Boomtown.Game.Time.SetTimer(1f, () => fired = true);

                // The pre-game waits in tactics mode: no clock, no timers, the town's name shows.
                session.Run("wait 1");
                Assert.Equal(start, Boomtown.Game.Time.GetGameTime());
                Assert.False(fired);
                // While paused, the town name is visible, the pre-game text is on and the vignette
                // is off.
                Assert.True(town.alpha > 0f && preGame.enabled && !vignette.enabled);

                // Space before the population has shown: both intro lines fade and stay hidden.
                session.Run("key Space", "wait 3");
                Assert.False(Boomtown.Game.IsPreGame || Input.IsInTacticsMode() || preGame.enabled);
                // BeginTime records the game time when play began; the clock stood still during
                // pre-game, so it still equals start.
                Assert.Equal(start, Boomtown.Game.BeginTime);
                Assert.True(Input.LOSMask.enabled);
                Assert.Equal(new[] { 0f, 0f }, new[] { town.alpha, population.alpha });
                Assert.True(fired);
                // About three seconds have passed since Space, with a frame's slack either way.
                Assert.InRange(Boomtown.Game.GetPlayTime(), 2.9f, 3.1f);
                Assert.Equal("DAY 1, 06:04 AM", Boomtown.Game.Time.GetDateTimeString());
                Assert.Equal(Color.white, fog.Color);

                // Space again is tactics mode, not a new start: the clock stops and play time keeps.
                session.Run("key Space", "wait 1");
                // Two readings a second apart must match, which shows the clock is stopped and not
                // just slow.
                float paused = Boomtown.Game.Time.GetGameTime();
                session.Run("wait 1");
                Assert.Equal(paused, Boomtown.Game.Time.GetGameTime());
                // Entering tactics again does not reset BeginTime, so play time keeps counting
                // from the first start.
                Assert.Equal(start, Boomtown.Game.BeginTime);
                Assert.True(vignette.enabled);
                Assert.NotEqual(Color.white, fog.Color);
                // The Tactics button also leaves tactics mode, and the clock moves past the paused
                // reading.
                session.Run("click Tactics", "wait 1");
                Assert.False(Input.IsInTacticsMode() || vignette.enabled);
                Assert.True(Boomtown.Game.Time.GetGameTime() > paused);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheGangIsSelectedByNumberKeysClicksBoxesAndCards()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout", agents: 3);
                Assert.Equal(new[] { 0, 1, 2 }, Selected);

                // A number selects one member, twice quickly centres the camera on it; a number
                // with nobody behind it changes nothing; zero selects nobody.
                session.Run("key Alpha3", "key Alpha3", "key Alpha5");
                // Alpha3 selects member index 2. The double press centres the camera on x 48, that
                // member's spawn, and Alpha5 finds nobody to select.
                Assert.Equal(new[] { 2 }, Selected);
                Assert.Equal(48f, Camera.x);
                session.Run("key Alpha0");
                Assert.Empty(Selected);

                // A click selects the member under the mouse; with Ctrl it adds.
                session.Run("mouseworld 44 0 6", "frames 1", "button Primary", "mouseworld 48 0 6", "keydown LeftControl", "frames 1",
                    "button Primary", "keyup LeftControl", "frames 1");
                Assert.Equal(new[] { 0, 2 }, Selected);

                // A box selects those inside it; with Alt it takes them out.
                session.Run("mouseworld 43 0 4", "frames 1", "buttondown Primary", "frames 1", "mouseworld 49 0 8", "wait 0.3", "buttonup Primary", "frames 1");
                Assert.Equal(new[] { 0, 1, 2 }, Selected);
                // With Alt held, the box from (43, 4) to (45, 8) takes in only member 0 at x 44,
                // which leaves {1, 2}.
                session.Run("keydown LeftAlt", "mouseworld 43 0 4", "frames 1", "buttondown Primary", "frames 1", "mouseworld 45 0 8", "wait 0.3",
                    "buttonup Primary", "keyup LeftAlt", "frames 1");
                Assert.Equal(new[] { 1, 2 }, Selected);

                // A card selects its member; a double click on it the whole gang.
                session.Run("click Avatar1", "frames 1");
                Assert.Equal(new[] { 1 }, Selected);
                // Two clicks on the same card one after the other count as a double click and
                // select the whole gang.
                session.Run("click Avatar0", "click Avatar0", "frames 1");
                Assert.Equal(new[] { 0, 1, 2 }, Selected);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ACtrlBoxOverTheSelectionAddsNobodyTwiceSoAnAltClickLeavesTheOrdersToTheOther()
        {
            using (var session = new Session()) {
                // Space ends pre-game so the order below actually moves members.
                session.StartMission("Rivalry Shootout", agents: 2).Run("key Space");
                Assert.Equal(new[] { 0, 1 }, Selected);
                // A Ctrl box over both keeps each once; an Alt click takes the second out, and an
                // order then moves the first alone.
                session.Run("keydown LeftControl", "mouseworld 43 0 4", "frames 1", "buttondown Primary", "frames 1", "mouseworld 47 0 8", "wait 0.3",
                    "buttonup Primary", "keyup LeftControl", "frames 1");
                // The Alt click at (46, 6.3) lands on member 1. If the Ctrl box had listed a
                // member twice, removing one entry would leave the other, and both members would
                // take the order.
                session.Run("keydown LeftAlt", "mouseworld 46 0 6.3", "frames 1", "button Primary", "keyup LeftAlt", "frames 1");
                Assert.Equal(new[] { 0 }, Selected);

                session.Run(Order(40f, 8f));
                // Only the member still selected starts moving.
                Assert.True(Gang[0].IsMoving);
                Assert.False(Gang[1].IsMoving);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void OrdersMoveTakeCoverDiveLookAndStopWithTheirMarkers()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("key Space");
                PlayerController member = Gang[0];
                // With one member, the first marker is that member's.
                SpriteRenderer marker = Marker(0);

                session.Run(Order(40f, 8f));
                Assert.True(marker.enabled && member.IsMoving);
                Assert.Equal(SpriteRef.MoveMarker, marker.sprite);
                // The move marker sits at the order's x and z.
                Assert.Equal(new Vector2(40f, 8f), new Vector2(marker.transform.position.x, marker.transform.position.z));
                session.Run("wait 3");
                Assert.False(marker.enabled || member.IsMoving);
                // After three seconds the member has arrived within 0.2 units, and the marker has
                // been switched off.
                Assert.InRange(Vector3.Distance(member.GetPosition(), new Vector3(40f, 0f, 8f)), 0f, 0.2f);

                // The camera is dragged north to bring the livery's window into view, then the
                // order onto the cover node south of it: the cover marker, then cover.
                session.Run("mouse 960 540", "frames 1", "buttondown Tertiary", "frames 1", "mouse 960 100", "frames 2", "buttonup Tertiary", "frames 1");
                // Ordering onto a cover node shows the cover sprite instead of the move sprite.
                session.Run(Order(36f, 15.4f));
                Assert.Equal(SpriteRef.CoverMarker, marker.sprite);
                session.Run("wait 3");
                Assert.True(member.IsInCover() && !marker.enabled);

                // A dive goes through the window to the node on its north side.
                session.Run("key Q", "wait 1");
                // Z above 16 shows the member crossed the window to the node on its north side and
                // is in cover there.
                Assert.True(member.IsInCover() && member.GetPosition().z > 16f);

                // A wall is no destination.
                session.Run(Order(38f, 12f));
                // The refused order starts no move and shows no marker.
                Assert.False(member.IsMoving || marker.enabled);

                // Holding Shift with the mouse at z 7, well south of the member at z above 16,
                // turns the member's gaze; a z below -0.95 means the member faces almost due
                // south.
                session.Run("mouseworld 36 0 7", "frames 1", "keydown LeftShift", "wait 0.5", "keyup LeftShift", "frames 1");
                Assert.True(member.GetCharacter().GetVisionDirection().z < -0.95f);

                session.Run(Order(50f, 10f));
                // The order heads east to x 50, and F ten frames later stops the member short of
                // it, below x 49.
                session.Run("frames 10", "key F");
                Assert.False(member.IsMoving);
                Assert.True(member.GetPosition().x < 49f);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void StopOnTheWayTakesTheMarkerAway()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("key Space");
                session.Run(Order(50f, 10f));
                // The marker appears as soon as the order is given, before the member has gone
                // anywhere.
                Assert.True(Marker(0).enabled);
                session.Run("frames 10", "key F");
                Assert.False(Gang[0].IsMoving || Marker(0).enabled);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void AGroupOrderSpreadsTheSelectedRoundTheDestination()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout", agents: 2).Run("key Space");
                session.Run(Order(45f, 10f));
                // Two selected members share one order, and each gets its own marker.
                Assert.True(Marker(0).enabled && Marker(1).enabled);
                session.Run("wait 4");
                Vector3 target = new Vector3(45f, 0f, 10f);
                // After four seconds each member stands 0.4 to 0.6 units from the target and about
                // one unit from the other, which puts them on either side of the destination.
                Assert.All(Gang, c => Assert.InRange(Vector3.Distance(c.GetPosition(), target), 0.4f, 0.6f));
                Assert.InRange(Vector3.Distance(Gang[0].GetPosition(), Gang[1].GetPosition()), 0.9f, 1.1f);
            }
        }

        [Fact]
        public void AHostileInSightOfTheSelectedMemberIsOutlinedInTheHostileColour()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                SpriteRef colours = Object.FindObjectOfType<SpriteRef>();
                colours.m_friendlyWorldColor = Color.green;
                // Friendly and hostile colours are set apart so the asserts can show which of the
                // two the outline used.
                colours.m_hostileWorldColor = Color.red;
                Character marshal = Database<Character>.Dump().First(c => c.m_occupation == Occupation.Marshal);
                // The marshal is placed three units north of member 0's spawn at (44, 0, 6).
                marshal.transform.position = new Vector3(44f, 0f, 9f);

                // In the opening tactics pause the member, selected, looks north at the marshal;
                // then the mouse leaves him.
                session.Run("mouseworld 44 0 9", "frames 1", "keydown LeftShift", "frames 2", "keyup LeftShift", "mouseworld 40 0 4", "frames 2");
                CharacterAnimator animator = Host.Build.Get<CharacterAnimator>(marshal, "m_animator");
                Assert.True(Host.Build.Get<SpriteRenderer>(animator, "m_highlight").enabled);
                Assert.Equal(Color.red, Host.Build.Get<_2dxFX_PlasmaShield>(animator, "m_highlightFX")._ColorX);
                // Every outline effect on the marshal, not only the plasma highlight, takes the
                // hostile colour.
                Assert.All(Host.Build.Get<System.Collections.Generic.List<_2dxFX_Outline>>(animator, "m_outlines"), o => Assert.Equal(Color.red, o._ColorX));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheCameraPansZoomsAtTheMouseIsGrabbedEdgeScrollsAndStaysInTheMap()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout", agents: 2);
                var controller = UnityEngine.Camera.main.GetComponent<CameraController>();
                Assert.Equal(new Vector3(45f, 20f, 6f), Camera);

                // A short push left, then two seconds to coast: x falls below 44 from its start at
                // 45.
                session.Run("axis Horizontal -1", "wait 0.2", "axis Horizontal 0", "wait 2");
                Assert.True(Camera.x < 44f);

                // The wheel zooms toward the point under the mouse, between 1 and 2.
                session.Run("mouseworld 48 0 8", "frames 1");
                Vector3 mouse = UnityEngine.Input.mousePosition;
                // Half a wheel step is already enough to reach zoom 2, the maximum; the point that
                // was under the mouse stays there, and the height stays 20, so zooming does not
                // lower the camera.
                session.Run("scroll 0.5");
                Assert.Equal(2f, controller.Zoom);
                Near(new Vector3(48f, 0f, 8f), Under(mouse.x, mouse.y));
                Assert.Equal(20f, Camera.y);
                session.Run("scroll 1");
                Assert.Equal(2f, controller.Zoom);
                // A further step in stays at 2, and a large step out clamps to 1.
                session.Run("scroll -5");
                Assert.Equal(1f, controller.Zoom);

                // The middle button drags the grabbed point along with the mouse.
                session.Run("mouse 960 540", "frames 1");
                Vector3 point = Under(960f, 540f);
                session.Run("buttondown Tertiary", "frames 1", "mouse 760 540", "frames 2", "buttonup Tertiary", "frames 1");
                // After the drag, the ground point that was under the screen centre is now under
                // the pixel 200 to the left.
                Near(point, Under(760f, 540f));

                // Pushing the mouse on at the screen's edge scrolls, unless the option is off.
                float x = Camera.x;
                // With the centre at (960, 540), x 1918 is at the right edge; pushing on to 1958
                // scrolls for a second, by 0.45 to 0.5 units.
                session.Run("mouse 1918 540", "frames 1", "mouse 1958 540", "wait 1");
                Assert.InRange(Camera.x - x, 0.45f, 0.5f);
                Boomtown.Game.Settings.m_edgeScrolling = false;
                session.Run("mouse 1918 540", "frames 1", "mouse 1958 540", "wait 1");
                // With edge scrolling off, the same push leaves the camera where the first push
                // took it.
                Assert.InRange(Camera.x - x, 0.45f, 0.5f);

                // The view stays inside the map (0-64 by 0-40): half a screen in from its edges.
                session.Run("axis Horizontal -1", "axis Vertical -1", "wait 2", "axis Horizontal 0", "axis Vertical 0", "frames 1");
                // At zoom 1 the view reaches 9.6 by 5.4 units from its centre, so the lowest
                // corner it can reach is (9.6, 5.4).
                Near(new Vector3(9.6f, 20f, 5.4f), Camera);
                session.Run("mouse 960 540", "frames 1", "scroll 0.5", "axis Horizontal 1", "axis Vertical 1", "wait 3");
                // At zoom 2 those half sizes are 4.8 by 2.7, so the camera stops at (59.2, 37.3)
                // against the map's far corner.
                Near(new Vector3(64f - 4.8f, 20f, 40f - 2.7f), Camera);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void SquadCardsShowEachMembersHealthAmmoProgressAndSelection()
        {
            using (var session = new Session()) {
                // Talents without Dual Wield, whose second gun would keep the ammo count up.
                string[] perks = { "Eagle Eye", "Perceptive", "Fast Secure" };
                // Two members, each given the three perks, then Space to begin play.
                session.StartMission("Rivalry Shootout", 2, 4, 1000, perks, perks).Run("key Space");
                Character member = Gang[1].GetCharacter();
                Assert.Equal(member.m_name.GetFullName(), Field<TMP_Text>("Avatar1", "m_name").text);
                Assert.Equal(member.GetMaxHealth(), Field<Slider>("Avatar1", "m_health").maxValue);
                Assert.Equal(Color.blue, Field<Image>("Avatar1", "m_colorID").color);
                TMP_Text ammo = Field<TMP_Text>("Avatar1", "m_ammo");
                Assert.Equal(member.GetAmmo().ToString(), ammo.text);
                // Before the weapon is drawn, the ammo count is dimmed to 0.375 alpha.
                Assert.Equal(0.375f, ammo.color.a);

                // Alpha2 selects member 1 and C starts drawing; five frames in, the action bar is
                // part full and the ammo text is hidden.
                session.Run("key Alpha2", "key C", "frames 5");
                Assert.False(Field<Image>("Avatar0", "m_selection").enabled);
                Assert.True(Field<Image>("Avatar1", "m_selection").enabled);
                Slider bar = Field<Slider>("Avatar1", "m_actionBar");
                Assert.True(bar.gameObject.activeSelf && bar.value > 0f && bar.value < 1f);
                Assert.Equal("DRAWING", Field<TMP_Text>("Avatar1", "m_actionText").text);
                Assert.False(ammo.enabled);
                session.Run("wait 2");
                // Two seconds later the draw is over: the bar is hidden and the ammo shows in full
                // white.
                Assert.False(bar.gameObject.activeSelf);
                Assert.Equal(Color.white, ammo.color);

                // Few rounds left show the low colour, none the empty one; a reload its progress.
                for (int i = 0; i < 100 && member.GetAmmo() > 1; i++) {
                    member.Weapon.ConsumeAmmo();
                }
                session.Run("frames 1");
                Assert.Equal(Rgb(SpriteRef.LowAmmoColor), Rgb(ammo.color));
                member.Weapon.ConsumeAmmo();
                session.Run("frames 1");
                Assert.Equal(Rgb(SpriteRef.OutOfAmmoColor), Rgb(ammo.color));
                // R starts a reload, and the card's action text shows it.
                session.Run("key R", "frames 5");
                Assert.Equal("RELOADING", Field<TMP_Text>("Avatar1", "m_actionText").text);

                member.ApplyDamage(30, Vector3.zero, null, DamageType.Programmer);
                session.Run("frames 1");
                // The health slider follows damage: 30 damage puts it at the maximum minus 30.
                Assert.Equal(member.GetMaxHealth() - 30, Field<Slider>("Avatar1", "m_health").value);

                // A dead member's card shows it and its talent buttons go.
                Gang[0].GetCharacter().ApplyDamage(1000, Vector3.zero, null, DamageType.Programmer);
                session.Run("frames 2");
                Assert.True(Field<GameObject>("Avatar0", "m_dead").activeSelf);
                Assert.False(Field<Slider>("Avatar0", "m_health").gameObject.activeSelf);
                // Perk buttons are matched to a card through their parent's name, so none may
                // remain under Avatar0.
                Assert.DoesNotContain(Object.FindObjectsOfType<PipePerk>(), perk => perk.transform.parent.name == "Avatar0");
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void PerkButtonsTipsAndTheObjectiveTimerAndBanner()
        {
            using (var session = new Session()) {
                // One member with four perks; its buttons are named Perk0 plus the perk name
                // without spaces.
                session.StartMission("Rivalry Shootout", 1, 4, 3000, new[] { "Knife Throw", "Pocket Sand", "Remedy", "Fortify" });
                session.Run("key Space");
                TMP_Text tip = Field<TMP_Text>("Tip", "m_tip");
                Button sand = Host.Program.FindObject("Perk0PocketSand").GetComponent<Button>();

                // A targeted talent is primed with its tip, and the others wait for it.
                session.Run("pointer Perk0KnifeThrow click", "frames 2");
                Assert.StartsWith("<b>throw a knife", tip.text);
                Assert.Equal(1f, tip.canvasRenderer.GetAlpha());
                // While a targeted talent is primed, the other talent buttons are not
                // interactable, and clicking one uses nothing.
                Assert.False(sand.interactable);
                session.Run("pointer Perk0PocketSand click", "frames 2");
                Assert.DoesNotContain(Gang[0].GetCharacter().Perks, p => p.IsUsed);

                // The right button lets it go.
                session.Run("buttondown Secondary", "frames 2", "buttonup Secondary", "frames 2");
                // Releasing the right button cancels the primed talent, hides the tip and
                // re-enables the other buttons.
                Assert.Equal(0f, tip.canvasRenderer.GetAlpha());
                Assert.True(sand.interactable);

                // A used talent is struck through and dimmed.
                session.Run("pointer Perk0Remedy click", "frames 2");
                Assert.Equal(FontStyles.Strikethrough, Field<TMP_Text>("Perk0Remedy", "m_name").fontStyle);
                // The used talent's name is struck through and its button group is dimmed to 0.25.
                Assert.Equal(0.25f, Host.Program.FindObject("Perk0Remedy").GetComponent<CanvasGroup>().alpha);
                Assert.Empty(session.Errors);
            }
            using (var session = new Session()) {
                session.StartMission("Hostile Takeover", agents: 3);
                TMP_Text timer = Field<TMP_Text>("ObjectiveTimer", "m_timer");
                Assert.Equal("Take the saloon", Field<TMP_Text>("ObjectiveTimer", "m_title").text);
                session.Run("wait 1");
                // The timer still reads 1:00 after a second, because the pre-game pause holds it.
                Assert.Equal("1:00", timer.text);

                // The last ten seconds are yellow; then the timer goes and the banner tells why.
                session.Run("key Space", "invoke Game Game.SetTimeScale 8", "wait 6.4");
                Assert.Equal("0:09", timer.text);
                Assert.Equal(Color.yellow, timer.color);
                session.Run("wait 1.5");
                // Another 1.5 seconds are 12 game seconds, which takes the timer past zero, so it
                // fades out.
                Assert.Equal(0f, timer.canvasRenderer.GetAlpha());
                Assert.Equal("OBJECTIVE FAILED", Field<Text>("ObjectiveBanner", "m_title").text);
                Assert.Equal("The saloon held out", Field<Text>("ObjectiveBanner", "m_body").text);
            }
        }
    }
}
