/*
 * Builds the whole front end from code in one call to Build: the Frontend with its music and event
 * system, a canvas, and one builder per screen or prompt whose result Build stores in a Frontend
 * or screen field. The builders share one pattern. Each takes the widget object already held in a
 * component field, then names it (Rename), reparents it (Move) or replaces it and destroys the
 * placeholder (Wire), and adds listeners that call the owner's handlers. Order matters where one
 * builder uses another's result: the gang and stats screens come before the world screen, and the
 * towns come before the map they move under.
 */
using System.Collections.Generic;
using System.Linq;
using Boomtown;
using UIWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The front-end scene: Frontend with its music, the EventSystem, and under one canvas the
    /// title menu, the prompts and the screens, with the map's towns holding their missions.
    /// Widgets the serializer made blank are renamed so the host's commands can reach them; the
    /// handlers the editor wires to buttons, fields and lists are added as listeners.
    /// </summary>
    public static class FrontendScene
    {
        /// <summary>
        /// The campaign's towns (scene names) and, in order, the mission assets each one holds.
        /// </summary>
        public static readonly KeyValuePair<string, string[]>[] Towns = {
            TownEntry("Rattle Crossing", "01 Flashback", "02 Rivalry Shootout", "03 High Noon Heist", "04 Distress Call"),
            TownEntry("Dry Gulch", "05 Nearly Separated", "06 Safe Passage", "07 Muddy Job", "08 Jailbreak", "09 Early Arrival"),
            TownEntry("Copper Creek", "10 Swift Silence", "11 Hostile Takeover", "12 Dead Or Alive", "13 Bloodbath", "14 Returned Favor"),
            TownEntry("Silverton", "15 Final Boarding", "16 Snakehead", "17 Lone Liberation", "18 Cold Hard Cash", "19 Surrounded"),
            TownEntry("Fort Harrow", "20 Heir Apparent", "21 Marshal Mandate", "22 Highway Robbery", "23 Great Escape", "24 Ultimatum"),
        };

        // The adjective dropdown in the order LoadTutorial reads it: health, accuracy, dexterity, evasion.
        static readonly string[] Adjectives = { "toughest", "deadliest", "quickest", "slipperiest" };

        /// <summary>
        /// The number of slot objects made in each of the camp's two slot groups, giving 10 member
        /// slots and 10 prospect slots.
        /// </summary>
        const int SlotCount = 10;

        /// <summary>
        /// Pairs a town's scene name with its missions; params lets each table row list them
        /// inline.
        /// </summary>
        static KeyValuePair<string, string[]> TownEntry(string name, params string[] missions)
        {
            return new KeyValuePair<string, string[]>(name, missions);
        }

        public static void Build()
        {
            // The Frontend, its event system and the canvas are given no parent, so they sit side
            // by side, while the music object is a child of the Frontend.
            var frontend = Host.Build.Add<Frontend>("Frontend", null);
            var music = Host.Build.Add<FrontendMusicController>("Music", frontend.transform);
            var eventSystem = Host.Build.Add<EventSystem>("EventSystem", null);
            Transform canvas = Host.Build.Object("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;

            Host.Build.Set(frontend, "m_music", music);
            // Wire rather than Set: if the field held a placeholder named m_eventSystem directly
            // under the frontend, it is destroyed once the real event system replaces it.
            Wire(frontend, "m_eventSystem", eventSystem);
            Frontend.IconSet icons = Host.Build.Get<Frontend.IconSet>(frontend, "m_icons");
            // Both arrays hold one sprite per entry of Outfit.WeaponNames.Values, in that order,
            // loaded from the Weapons and DottedWeapons icon folders.
            icons.Weapons = WeaponSprites("Weapons");
            icons.DottedWeapons = WeaponSprites("DottedWeapons");
            // The delete prompt is the frontend's own widget, so here it is only named and hidden.
            Rename(frontend, "m_deletePrompt", "DeletePrompt").SetActive(false);

            // Title menu
            var title = Host.Build.Add<MenuScreen>("Title", canvas);
            Host.Build.Set(title, "m_startEnabled", true);
            var buttons = new List<GameObject>();
            // The four title buttons, in this order, form the title screen's m_startVisible list,
            // and each click calls the matching Frontend method directly.
            buttons.Add(NewButton("NewGame", title.transform, frontend.NewGame));
            buttons.Add(NewButton("LoadGame", title.transform, frontend.LoadGame));
            buttons.Add(NewButton("Options", title.transform, frontend.Options));
            buttons.Add(NewButton("Quit", title.transform, frontend.Quit));
            Host.Build.Set(title, "m_startVisible", buttons);
            Host.Build.Set(frontend, "m_titleScreen", title);

            Host.Build.Set(frontend, "m_newGameScreen", BuildNewGame(canvas));
            // The gang and stats screens are built before BuildWorld, which stores both in the
            // world screen and hooks the gang screen's back button to world.Back.
            GangScreen gang = BuildGang(canvas);
            StatsScreen stats = Host.Build.Add<StatsScreen>("StatsScreen", canvas);
            WorldScreen world = BuildWorld(canvas, frontend, gang, stats);
            Host.Build.Set(frontend, "m_worldScreen", world);
            // The stats back button needs world.Back, so this list can only be filled once the
            // world screen exists.
            Host.Build.Set(stats, "m_startVisible", new List<GameObject> {
                NewButton("StatsBack", stats.transform, world.Back), Rename(stats, "m_stats", "Stats") });

            // Prompts, shown by Frontend
            Host.Build.Set(frontend, "m_difficultySelection", BuildDifficulty(canvas, frontend));
            // Each prompt builder deactivates its prompt before returning, so every prompt starts
            // closed; three of them get a cancel button that calls frontend.ClosePrompt.
            Host.Build.Set(frontend, "m_gameLoader", BuildLoader(canvas, frontend));
            Host.Build.Set(frontend, "m_optionsBox", BuildOptions(canvas));
            Host.Build.Set(frontend, "m_nameChanger", BuildNameChanger(canvas, frontend));
            var tip = Host.Build.Add<PopupTip>("PopupTip", canvas);
            tip.gameObject.SetActive(false);
            Host.Build.Set(frontend, "m_popupTip", tip);
        }

        static NewGameScreen BuildNewGame(Transform canvas)
        {
            var screen = Host.Build.Object("NewGameScreen", canvas, typeof(Selectable), typeof(NewGameScreen)).GetComponent<NewGameScreen>();
            var name = Rename(screen, "m_nameInput", "GangName").GetComponent<InputField>();
            // The lambdas drop the widget's argument because the screen's handlers take none.
            name.onValueChanged.AddListener(text => screen.OnNameEdited());

            var founders = Rename(screen, "m_availableCharacters", "Founders").GetComponent<ListViewIcons>();
            // DefaultItem is the row template the list copies for each founder, with an image, an
            // animator and a click sound on one object.
            founders.DefaultItem = Host.Build.Object("Founder", founders.transform, typeof(ImageAdvanced), typeof(ListViewIconsItemComponent),
                typeof(FrontendCharacterAnimator), typeof(ButtonSound)).GetComponent<ListViewIconsItemComponent>();
            founders.OnSelect.AddListener((index, item) => screen.CharacterSelected());

            var adjective = Rename(screen, "m_adjective", "Adjective").GetComponent<Dropdown>();
            adjective.gameObject.AddComponent<Image>();
            adjective.AddOptions(Adjectives.ToList());
            // The dropdown starts on a caption entry after the adjectives, so choosing any adjective is a change.
            adjective.AddOptions(new List<string> { "???" });
            // The four adjectives fill indices 0 to 3, so the caption is index 4, which is
            // Adjectives.Length. Setting value before the listener is added means this starting
            // value does not call OnAdjectiveChosen.
            adjective.value = Adjectives.Length;
            adjective.onValueChanged.AddListener(value => screen.OnAdjectiveChosen());

            Host.Build.Set(screen, "m_startVisible", new List<GameObject> {
                Rename(screen, "m_namePrompt", "NamePrompt"), name.gameObject, Rename(screen, "m_tip", "Tip") });
            return screen;
        }

        static WorldScreen BuildWorld(Transform canvas, Frontend frontend, GangScreen gang, StatsScreen stats)
        {
            // The towns are made first so that they wake before the screen hides the map.
            var towns = new List<Town>();
            foreach (var entry in Towns) {
                // A town's object name drops the spaces, so Rattle Crossing becomes
                // RattleCrossing, while m_filename keeps the spaced scene name.
                var image = Host.Build.Object(entry.Key.Replace(" ", ""), canvas, typeof(Image), typeof(Button), typeof(EventTrigger)).GetComponent<Image>();
                var town = image.gameObject.AddComponent<Town>();
                Rename(town, "m_nameMask", "NameMask").AddComponent<Image>();
                // The town's graphic is the Image on its own object; a placeholder named m_graphic
                // directly under the town is destroyed.
                Wire(town, "m_graphic", image);
                Host.Build.Set(town, "m_filename", entry.Key);
                // Missions load in table order from ResourcePath.MISSIONS, for example
                // ResourcePath.MISSIONS + "/01 Flashback"; a name with no asset becomes a null
                // entry.
                Host.Build.Set(town, "m_missions", entry.Value.Select(m => Resources.Load<MissionData>(ResourcePath.MISSIONS + "/" + m)).ToArray());
                towns.Add(town);
            }
            Host.Build.Set(frontend, "m_towns", towns);

            var screen = Host.Build.Add<WorldScreen>("WorldScreen", canvas);
            GameObject map = Rename(screen, "m_map", "Map");
            foreach (Town town in towns) {
                // SetParent with false keeps each town's local layout instead of its world
                // position.
                town.transform.SetParent(map.transform, false);
                // The foreach variable is fresh on each iteration, so each button's lambda selects
                // its own town.
                town.GetComponent<Button>().onClick.AddListener(() => screen.SelectTown(town));
            }
            GameObject missions = Rename(screen, "m_missionsPanel", "MissionsPanel");
            missions.AddComponent<CanvasRenderer>();
            // Move keeps the field name as the object's name; only the list is renamed afterwards,
            // to Missions.
            Move(screen, "m_missionTitle", missions);
            var missionList = Move(screen, "m_missionList", missions).GetComponent<ListViewIcons>();
            missionList.gameObject.name = "Missions";
            missionList.OnSelect.AddListener((index, item) => screen.SelectMission());
            GameObject briefing = Rename(screen, "m_missionBriefing", "MissionBriefing");
            // The five briefing widgets move under the briefing object and keep their field names.
            foreach (string field in new[] { "m_missionMedal", "m_missionName", "m_missionDescription", "m_missionRewards", "m_missionBests" }) {
                Move(screen, field, briefing);
            }

            GameObject outfitting = Rename(screen, "m_outfittingObject", "Outfitting");
            // The outfitting panel is built under the renamed outfitting object, not under the
            // canvas.
            Host.Build.Set(screen, "m_outfittingPanel", BuildOutfitting(outfitting.transform, frontend));
            Host.Build.Set(screen, "m_gangScreen", gang);
            Host.Build.Set(screen, "m_statsScreen", stats);
            // This is the same m_backButton widget that BuildGang renamed GangBack; its click
            // returns through the world screen.
            Host.Build.Get<Button>(gang, "m_backButton").onClick.AddListener(screen.Back);

            GameObject lineup = Rename(screen, "m_lineupButton", "LineupButton");
            lineup.GetComponent<Button>().onClick.AddListener(screen.ShowGang);
            // The stats button, the back button and the gang status are created new here, while
            // the map, the map image and the lineup button are the screen's own widgets.
            var visible = new List<GameObject> {
                map, Host.Build.Get<Image>(screen, "m_mapImage").gameObject, lineup,
                NewButton("StatsButton", screen.transform, screen.ShowStats), NewButton("WorldBack", screen.transform, screen.Back),
                Host.Build.Add<GangStatus>("GangStatus", screen.transform).gameObject };
            Host.Build.Set(screen, "m_startVisible", visible);
            return screen;
        }

        static OutfittingPanel BuildOutfitting(Transform parent, Frontend frontend)
        {
            var panel = Host.Build.Add<OutfittingPanel>("OutfittingPanel", parent);

            // Roster rows: the toggle selects the member, the slot takes a weapon.
            var roster = Rename(panel, "m_characterList", "Roster").GetComponent<ListViewIcons>();
            // One object carries the row's list item, character info and outfit, and DefaultItem
            // makes it the row template for each gang member.
            GameObject member = Host.Build.Object("Member", roster.transform, typeof(RectTransform), typeof(CanvasGroup),
                typeof(OutfitterListItem), typeof(CharacterInfo), typeof(Outfit));
            roster.DefaultItem = member.GetComponent<OutfitterListItem>();
            Host.Build.Set(member.GetComponent<OutfitterListItem>(), "m_outfitter", panel);
            // CharacterInfo's toggle is pointed at the toggle object that OutfitterListItem
            // already holds, and a placeholder named m_toggle under the member, if any, is
            // destroyed.
            Wire(member.GetComponent<CharacterInfo>(), "m_toggle", Rename(member.GetComponent<OutfitterListItem>(), "m_toggle", "Toggle"));
            // Four perk images, Perk0 to Perk3, become children of the member row.
            Host.Build.Set(member.GetComponent<CharacterInfo>(), "m_perks", Many<Image>("Perk", member.transform, 4));
            GameObject slot = Host.Build.Object("WeaponSlot", member.transform, typeof(ListViewIconsItemComponent), typeof(WeaponSelection));
            Host.Build.Set(slot.GetComponent<WeaponSelection>(), "m_outfitter", panel);
            // The row's Outfit reaches its weapon slot through this field; the slot, the row and
            // the weapon rows below all point back at the same panel.
            Host.Build.Set(member.GetComponent<Outfit>(), "m_weaponSelection", slot.GetComponent<WeaponSelection>());

            // The mission's weapons, to drag onto the slots.
            var inventory = Rename(panel, "m_weaponInventory", "Inventory").GetComponent<ListViewIcons>();
            // Drop support goes on the inventory list itself, and drag support goes on each weapon
            // row.
            inventory.gameObject.AddComponent<ListViewIconsDropSupport>();
            GameObject weapon = Host.Build.Object("Weapon", inventory.transform, typeof(ListViewIconsItemComponent),
                typeof(ListViewIconsDragSupport), typeof(QuickWeaponDrop));
            inventory.DefaultItem = weapon.GetComponent<ListViewIconsItemComponent>();
            Host.Build.Set(weapon.GetComponent<QuickWeaponDrop>(), "m_outfitter", panel);

            Rename(panel, "m_playButton", "Play").GetComponent<Button>().onClick.AddListener(() => {
                // On each click, ParseOutfits runs before LoadLevel.
                panel.ParseOutfits();
                frontend.LoadLevel();
            });
            return panel;
        }

        static GangScreen BuildGang(Transform canvas)
        {
            // The camp stays laid out (its slots are counted on waking) and shows by fading in.
            var screen = Host.Build.Object("GangScreen", canvas, typeof(CanvasGroup), typeof(GangScreen)).GetComponent<GangScreen>();
            // Alpha 0 hides the screen while its object stays active.
            screen.GetComponent<CanvasGroup>().alpha = 0f;
            Host.Build.Set(screen, "m_startEnabled", true);

            // The figure copied into each slot; a click selects that figure.
            GameObject template = Host.Build.Object("OutlawTemplate", screen.transform, typeof(Button), typeof(LineupAnimator));
            Wire(template.GetComponent<LineupAnimator>(), "m_button", template.GetComponent<Button>());
            // SelectCharacter is given the figure's own LineupAnimator, and the template itself is
            // then hidden.
            template.GetComponent<Button>().onClick.AddPersistentListener(screen, "SelectCharacter", template.GetComponent<LineupAnimator>());
            template.SetActive(false);
            Host.Build.Set(screen, "m_outlawTemplate", template.GetComponent<LineupAnimator>());

            GameObject panner = Rename(screen, "m_panner", "Panner");
            foreach (string group in new[] { "m_memberSlotGroup", "m_prospectSlotGroup" }) {
                // The slot groups are UI objects, as all on the camp's canvas.
                GameObject slots = Host.Build.Object(group, panner.transform, typeof(RectTransform));
                Wire(screen, group, slots.transform);
                // SlotCount children per group: MemberSlot0 to MemberSlot9 or ProspectSlot0 to
                // ProspectSlot9.
                Many<RectTransform>(group == "m_memberSlotGroup" ? "MemberSlot" : "ProspectSlot", slots.transform, SlotCount);
            }

            GameObject outlawPanel = Rename(screen, "m_outlawPanel", "OutlawPanel");
            // The lineup details are built inside the outlaw panel before the panel is hidden, and
            // the camp fire widget also starts hidden.
            Host.Build.Set(screen, "m_lineupDetails", BuildLineupDetails(outlawPanel.transform, screen));
            outlawPanel.SetActive(false);
            Host.Build.Get<GameObject>(screen, "m_campFire").SetActive(false);

            GameObject banner = Host.Build.Object("RecruitBanner", screen.transform, typeof(RectTransform), typeof(CanvasGroup), typeof(ScreenReveal), typeof(RecruitBanner));
            // The banner's reveal is the ScreenReveal on its own object.
            Host.Build.Set(banner.GetComponent<RecruitBanner>(), "m_reveal", banner.GetComponent<ScreenReveal>());
            Host.Build.Set(screen, "m_recruitBanner", banner.GetComponent<RecruitBanner>());

            GameObject goRecruit = Rename(screen, "m_recruitButton", "GoRecruit");
            goRecruit.GetComponent<Button>().onClick.AddListener(screen.PanRight);
            Host.Build.Set(screen, "m_startVisible", new List<GameObject> {
                panner, Rename(screen, "m_slotsAvailable", "SlotsAvailable"), Rename(screen, "m_money", "Money"),
                goRecruit, Rename(screen, "m_backButton", "GangBack"), banner });
            return screen;
        }

        static LineupDetails BuildLineupDetails(Transform parent, GangScreen gang)
        {
            var details = Host.Build.Add<LineupDetails>("LineupDetails", parent);
            // Three lists of four children each: TalentIcon0 to TalentIcon3, TalentName0 to
            // TalentName3 and TalentTip0 to TalentTip3.
            Host.Build.Set(details, "m_talentImages", Many<Image>("TalentIcon", details.transform, 4));
            Host.Build.Set(details, "m_talentNames", Many<Text>("TalentName", details.transform, 4));
            Host.Build.Set(details, "m_talentTips", Many<MouseOverTip>("TalentTip", details.transform, 4));
            Rename(details, "m_editName", "EditName");
            // Recruit calls the handler of the gang screen that BuildGang passed in.
            Rename(details, "m_recruit", "Recruit").GetComponent<Button>().onClick.AddListener(gang.Recruit);
            return details;
        }

        static DifficultySelection BuildDifficulty(Transform canvas, Frontend frontend)
        {
            var prompt = Host.Build.Add<DifficultySelection>("DifficultySelection", canvas);
            Rename(prompt, "m_confirm", "ConfirmDifficulty").GetComponent<Button>().onClick.AddListener(prompt.Confirm);
            // OnSelectString passes the index and the chosen string straight to SelectDifficulty.
            Rename(prompt, "m_difficultyList", "Difficulties").GetComponent<ListView>().OnSelectString.AddListener(prompt.SelectDifficulty);
            Rename(prompt, "m_permadeath", "Permadeath");
            NewButton("CancelNewGame", prompt.transform, frontend.ClosePrompt);
            prompt.gameObject.SetActive(false);
            return prompt;
        }

        static GameLoader BuildLoader(Transform canvas, Frontend frontend)
        {
            var prompt = Host.Build.Add<GameLoader>("GameLoader", canvas);
            Rename(prompt, "m_confirm", "ConfirmLoad").GetComponent<Button>().onClick.AddListener(prompt.Confirm);
            Rename(prompt, "m_delete", "DeleteSave").GetComponent<Button>().onClick.AddListener(prompt.Delete);
            var saves = Rename(prompt, "m_list", "Saves").GetComponent<ListView>();
            // Selecting or deselecting a save calls a handler on the loader that takes no
            // arguments.
            saves.OnSelect.AddListener((index, item) => prompt.OnSelect());
            saves.OnDeselect.AddListener((index, item) => prompt.OnDeselect());
            NewButton("CancelLoad", prompt.transform, frontend.ClosePrompt);
            prompt.gameObject.SetActive(false);
            return prompt;
        }

        static OptionsBox BuildOptions(Transform canvas)
        {
            var prompt = Host.Build.Add<OptionsBox>("OptionsBox", canvas);
            foreach (string field in new[] { "m_resolution", "m_antialiasing", "m_fullscreen", "m_snowFX", "m_softParticles",
                "m_ambientOcclusion", "m_gameVolume", "m_musicVolume", "m_edgeScrolling", "m_autoTargeting" }) {
                // Each field name drops m_ and capitalises the next letter, so m_snowFX gives
                // SnowFX and m_gameVolume gives GameVolume; every name must be at least three
                // characters long.
                Rename(prompt, field, char.ToUpper(field[2]) + field.Substring(3));
            }
            NewButton("ApplyOptions", prompt.transform, prompt.Apply);
            NewButton("CloseOptions", prompt.transform, prompt.Close);
            prompt.gameObject.SetActive(false);
            return prompt;
        }

        static NameChanger BuildNameChanger(Transform canvas, Frontend frontend)
        {
            var prompt = Host.Build.Add<NameChanger>("NameChanger", canvas);
            // Both name fields share OnNameEdit, so an edit to either one triggers it.
            Rename(prompt, "m_first", "FirstName").GetComponent<InputField>().onValueChanged.AddListener(text => prompt.OnNameEdit());
            Rename(prompt, "m_last", "LastName").GetComponent<InputField>().onValueChanged.AddListener(text => prompt.OnNameEdit());
            Rename(prompt, "m_confirm", "ConfirmName").GetComponent<Button>().onClick.AddListener(prompt.Confirm);
            NewButton("CancelName", prompt.transform, frontend.ClosePrompt);
            prompt.gameObject.SetActive(false);
            return prompt;
        }

        // ---- helpers ----

        static GameObject NewButton(string name, Transform parent, UnityEngine.Events.UnityAction action)
        {
            // Each call makes a fresh Button object rather than using a serialized widget, so no
            // renaming or wiring applies.
            var button = Host.Build.Add<Button>(name, parent);
            button.onClick.AddListener(action);
            return button.gameObject;
        }

        static Sprite[] WeaponSprites(string folder)
        {
            // Paths are Graphics/Icons/<folder>/<weapon>. A missing sprite loads as null, so the
            // array still lines up with Outfit.WeaponNames.Values.
            return Outfit.WeaponNames.Values.Select(weapon => Resources.Load<Sprite>("Graphics/Icons/" + folder + "/" + weapon)).ToArray();
        }

        /// <summary>count new children carrying T, named prefix0, prefix1, ...</summary>
        static List<T> Many<T>(string prefix, Transform parent, int count) where T : Component
        {
            // Children are created and returned in index order, so list position i holds the child
            // named prefix plus i.
            return Enumerable.Range(0, count).Select(i => Host.Build.Add<T>(prefix + i, parent)).ToList();
        }

        /// <summary>The object of the blank widget the serializer made for field, renamed.</summary>
        static GameObject Rename(Component owner, string field, string name)
        {
            object value = Host.Build.Get<object>(owner, field);
            // The field may hold a GameObject or any Component. A null value makes the member
            // access after the cast throw, and any other type throws an invalid cast.
            GameObject go = value as GameObject ?? ((Component)value).gameObject;
            go.name = name;
            return go;
        }

        /// <summary>The blank widget's object for field, moved under parent (it keeps its field name).</summary>
        static GameObject Move(Component owner, string field, GameObject parent)
        {
            object value = Host.Build.Get<object>(owner, field);
            GameObject go = value as GameObject ?? ((Component)value).gameObject;
            // SetParent with false keeps the widget's local layout under its new parent.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Points field at value and removes the blank widget the serializer had made for it.</summary>
        static void Wire(Component owner, string field, object value)
        {
            // The old value is read before Set overwrites the field.
            object old = Host.Build.Get<object>(owner, field);
            Host.Build.Set(owner, field, value);
            GameObject blank = old is Component ? ((Component)old).gameObject : old as GameObject;
            // Only a blank named exactly after the field and sitting directly under the owner is
            // destroyed; a null old value, or one renamed or parented elsewhere, is left in place.
            if (blank != null && blank.name == field && blank.transform.parent == owner.transform) {
                // DestroyImmediate removes the blank at once, so later lookups in the same build
                // no longer find it.
                Object.DestroyImmediate(blank);
            }
        }
    }
}
