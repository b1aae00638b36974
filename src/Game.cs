/*
 * Runs one mission scene as a single controller that the rest of the program reaches through
 * static members. Awake keeps the newest Game as Instance, builds the managers and loads the item
 * data and usable prefabs. Start then initialises the managers and lays out the depot, windpumps,
 * farm and mine. It makes sure a save and manifest exist, selects the mission and spawns the
 * manifest's agents. Each frame Update ticks input, time, trains and visibility, refreshes the
 * objective texts and checks the active mission, ending the game with a victory or defeat
 * sequence. Clear, ReturnToFrontend and Reload stop coroutines and reset the databases before
 * leaving or restarting the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using UIWidgets;

namespace Boomtown {

    /// <summary>
    /// Static members that read Instance only work after Awake has run on a Game in the scene, and
    /// each run of Init replaces all static managers with new objects.
    /// </summary>
    public class Game : MonoBehaviour {



        // Globals

        public static Game Instance { get; private set; }

        /// <summary>
        /// LoadFramework creates input, time and map, and LoadGameplay creates the rest. Start
        /// calls Init on several of them, so until Start runs they are constructed but not
        /// initialised.
        /// </summary>
        public static InputManager InputManager { get; private set; }
        public static TimeManager Time { get; private set; }
        public static MapManager MapManager { get; private set; }
        public static Spawn Spawn { get; private set; }
        public static ResourceManager ResourceManager { get; private set; }
        public static ZoneManager ZoneManager { get; private set; }
        public static AreaManager AreaManager { get; private set; }
        public static UsableManager UsableManager { get; private set; }
        public static InteractionManager InteractionManager { get; private set; }
        public static TrainManager TrainManager { get; private set; }
        public static PerkManager PerkManager { get; private set; }
        public static StatManager Stats { get; private set; }

        /// <summary>
        /// IsPlaying turns true in Start and false in ReturnToFrontend. IsGameEnded turns true in
        /// EndGame and then stops Update's mission checks, so a victory or defeat is handled once.
        /// </summary>
        public static bool IsPlaying { get; private set; }
        public static bool IsGameEnded { get; private set; }

        // Pre-game set time
        public static float BeginTime { get; private set; }
        /// <summary>
        /// Start sets this from the mission module: a module with ManualStartTime gives false, any
        /// other module gives true, and no module gives true. BeginGame clears it.
        /// </summary>
        public static bool IsPreGame { set; get; }

        /// <summary>
        /// Created and initialised on first read of NameGenerator. Later reads return the same
        /// instance.
        /// </summary>
        private static NameGenerator m_nameGenerator;
        public static NameGenerator NameGenerator {
            get {
                if (m_nameGenerator == null) {
                    m_nameGenerator = new NameGenerator();
                    m_nameGenerator.Init();
                }
                return m_nameGenerator;
            }
        }

        /// <summary>
        /// Created and initialised on first read, as with the name generator. SpoofSave and
        /// GenerateProspects use it to build outlaw appearances.
        /// </summary>
        private static AppearanceGenerator m_appearanceGenerator;
        public static AppearanceGenerator AppearanceGenerator {
            get {
                if (m_appearanceGenerator == null) {
                    m_appearanceGenerator = new AppearanceGenerator();
                    m_appearanceGenerator.Init();
                }
                return m_appearanceGenerator;
            }
        }

        public const int MaxPlayerControllers = 4;
		public static CharacterVisibility CharacterVisibility { get; private set; }

        /// <summary>
        /// Null until SetMission finds a mission whose name matches the manifest.
        /// </summary>
        public static Mission Mission {
            get {
                return Instance.m_activeMission;
            }
        }

        private Mission m_activeMission;

        // track all missions in the game, regardless of whether they are active or not
        private Dictionary<string, Mission> m_missions = new Dictionary<string, Mission>();
        /// <summary>
        /// Missions are keyed by Name. A duplicate name logs an error, and the later mission then
        /// replaces the earlier one in the map. SetMission can only select missions added before
        /// Start reaches it.
        /// </summary>
        public void AddMission(Mission mission) {
            string missionName = mission.Name;
            if (m_missions.ContainsKey(missionName)) {
                Debug.LogError("Duplicate mission name " + missionName);
            }
            m_missions[missionName] = mission;
        }

        /// <summary>
        /// Set through AssignModule. Start reads it after SetMission to choose pre-game state,
        /// line-of-sight mask and HUD fade; null falls back to defaults.
        /// </summary>
        private Module m_missionModule;
        public Module MissionModule { get { return m_missionModule; } }

        // Layers

        private static int m_uiLayer = -1;
        /// <summary>
        /// Each cache uses -1 to mean "not yet looked up". NameToLayer also returns -1 for a name
        /// the project does not define, so such a layer is looked up again on each read and keeps
        /// returning -1.
        /// </summary>
        private static int m_clickableLayer = -1;
        private static int m_touchableLayer = -1;
        private static int m_obstacleLayer = -1;
        private static int m_doorLayer = -1;
        private static int m_characterLayer = -1;
        private static int m_coverLayer = -1;
        private static int m_breakableLayer = -1;
        private static int m_groundLayer = -1;
        private static int m_soundLayer = -1;
        private static int m_waterLayer = -1;
        private static int m_bridgeLayer = -1;
        private static int m_noPathingLayer = -1;
        private static int m_noClickingLayer = -1;

        /// <summary>
        /// These return layer indices, not masks. A LayerMask for a raycast needs 1 &lt;&lt; index,
        /// for example index 8 gives mask 256.
        /// </summary>
        public static int UILayer       { get { if (m_uiLayer == -1)        { m_uiLayer = LayerMask.NameToLayer("UI"); } return m_uiLayer; } }
        public static int ClickableLayer{ get { if (m_clickableLayer == -1) { m_clickableLayer = LayerMask.NameToLayer("Clickable"); } return m_clickableLayer; } }
        public static int TouchableLayer{ get { if (m_touchableLayer == -1) { m_touchableLayer = LayerMask.NameToLayer("Touchable"); } return m_touchableLayer; } }
        public static int ObstacleLayer { get { if (m_obstacleLayer == -1)  { m_obstacleLayer = LayerMask.NameToLayer("Obstacle"); } return m_obstacleLayer; } }
        public static int DoorLayer     { get { if (m_doorLayer == -1)      { m_doorLayer = LayerMask.NameToLayer("Door"); } return m_doorLayer; } }
        public static int CharacterLayer{ get { if (m_characterLayer == -1) { m_characterLayer = LayerMask.NameToLayer("Character"); } return m_characterLayer; } }
        public static int CoverLayer    { get { if (m_coverLayer == -1)     { m_coverLayer = LayerMask.NameToLayer("Cover"); } return m_coverLayer; } }
        public static int BreakableLayer{ get { if (m_breakableLayer == -1) { m_breakableLayer = LayerMask.NameToLayer("Breakable"); } return m_breakableLayer; } }
        public static int GroundLayer   { get { if (m_groundLayer == -1)    { m_groundLayer = LayerMask.NameToLayer("Ground"); } return m_groundLayer; } }
        public static int SoundLayer    { get { if (m_soundLayer == -1)     { m_soundLayer = LayerMask.NameToLayer("Sound"); } return m_soundLayer; } }
        public static int WaterLayer    { get { if (m_waterLayer == -1)     { m_waterLayer = LayerMask.NameToLayer("Water"); } return m_waterLayer; } }
        public static int BridgeLayer   { get { if (m_bridgeLayer == -1)    { m_bridgeLayer = LayerMask.NameToLayer("Bridge"); } return m_bridgeLayer; } }
        public static int NoPathingLayer{ get { if (m_noPathingLayer == -1) { m_noPathingLayer = LayerMask.NameToLayer("No Pathing"); } return m_noPathingLayer; } }
        public static int NoClickingLayer { get { if (m_noClickingLayer == -1) { m_noClickingLayer = LayerMask.NameToLayer("No Clicking"); } return m_noClickingLayer; } }

        /// <summary>
        /// Music and SFX read serialized fields of the current Instance, so they change when a
        /// newer Game takes over in Awake.
        /// </summary>
        public static GameMusicController Music { get { return Instance.m_music; } }
        public static GameSFXController SFX { get { return Instance.m_sfx; }}
        [SerializeField] private GameMusicController m_music;
        [SerializeField]
        private GameSFXController m_sfx;

        
        /// <summary>
        /// Filled by FindObjectOfType in LoadGameplay, and null when the scene has no dungeon.
        /// Start passes it to AreaManager.Init.
        /// </summary>
        public static DungeonArchitect.Dungeon Dungeon { get { return Instance.m_dungeon; } }
        
        private EventSystem m_eventSystem;
        private DungeonArchitect.Dungeon m_dungeon;

        // Intro text
        [SerializeField]    private Transform m_introTextAnchor;
        [SerializeField]    private TMP_Text m_townName;
        [SerializeField]    private TMP_Text m_population;
        /// <summary>
        /// Holds the reveal and hide coroutines, so MoveIntroTextToDefaultLayer can stop running
        /// reveals before it starts the hides.
        /// </summary>
        private List<Coroutine> m_introTextTimers = new List<Coroutine>();

        /// <summary>
        /// LoadAssets replaces this with a map built from every ItemData asset, keyed by its
        /// m_type.
        /// </summary>
        private Dictionary<Item.Type, ItemData> m_itemLookup = new Dictionary<Item.Type, ItemData>();

        /// <summary>
        /// Returns null for an item type that has no ItemData asset, rather than throwing.
        /// </summary>
        public static ItemData FindItemData(Item.Type type) {
            if (Instance.m_itemLookup.ContainsKey(type)) {
                return Instance.m_itemLookup[type];
            } else {
                return null;
            }
        }
        /// <summary>
        /// Loaded in LoadAssets and passed to UsableManager.Init in Start.
        /// </summary>
        public static UsablePrefabs UsablePrefabs { get { return Instance.m_usablePrefabs; } }
        private UsablePrefabs m_usablePrefabs;

        /// <summary>The farm and the mines Start builds from the town's works; farmers and miners work them.</summary>
        public static Farm Farm { get; private set; }
        /// <summary>
        /// Start builds the list with exactly one mine, from m_mineEntrance and the tiles of
        /// m_mine.
        /// </summary>
        public static List<Mine> Mines { get; private set; }

        // The town's works as laid out in the editor, in tiles (x, y: the corner; width, height):
        // the farm, the mine and its entrance, the depot; and the windpump spots.
        [SerializeField] private Rect m_farm;
        [SerializeField] private Rect m_mine;
        [SerializeField] private Vector2 m_mineEntrance;
        [SerializeField] private Rect m_depot;
        /// <summary>
        /// Start passes each point, in list order, to UsableManager.CreateWindpump.
        /// </summary>
        [SerializeField] private List<Vector3> m_windpumps = new List<Vector3>();

        //==============================================================================

        /** Awake
         */
        private void Awake()
        {
            // The first Game becomes Instance. If another Game already holds it, for example after
            // a scene reload, that older GameObject is destroyed and this one takes over and
            // rebuilds all managers. When Instance is already this object nothing happens.
            if (Instance == null) {
                Instance = this;
                Init();
            } else if (Instance != this) {
                Destroy(Instance.gameObject);
                Instance = this;
                Init();
            }
        }

        /// <summary>
        /// The order matters: LoadAssets calls Spawn.LoadAssets, and Spawn is created in
        /// LoadGameplay. Settings are created only if none exist, so settings loaded earlier are
        /// kept.
        /// </summary>
        private void Init()
        {
            LoadFramework();
            LoadGameplay();
            LoadAssets();

            if (Settings == null)
            {
                CreateSettings();
            }
        }

        /// <summary>
        /// The marker manager goes straight into the UI slot and is the only UI entry Game fills
        /// itself.
        /// </summary>
        private void LoadFramework() 
        {
			MapManager          = new MapManager();
            InputManager        = new InputManager();
			Time                = new TimeManager();
            Game.UI.MarkerManager = new MarkerManager();

			m_eventSystem = FindObjectOfType<EventSystem>();

            // Casting the 64-bit tick count to int keeps only its low 32 bits, which still differ
            // from run to run and so seed Unity's random generator differently each time.
            UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
        }

		/// <summary>
		/// InteractionManager is added as a component on this GameObject, so it is destroyed with
		/// it; the other managers are plain objects.
		/// </summary>
		public void LoadGameplay()
		{
			Spawn               = new Spawn();
			ResourceManager     = new ResourceManager();
			AreaManager         = new AreaManager();
			ZoneManager         = new ZoneManager();
            InteractionManager  = gameObject.AddComponent<InteractionManager>();
            UsableManager       = new UsableManager();
			TrainManager        = new TrainManager();
            CharacterVisibility = new CharacterVisibility();
            PerkManager         = new PerkManager();
            Stats = new StatManager();

			m_dungeon       = FindObjectOfType<DungeonArchitect.Dungeon>();

            // The cursor stays hidden while the scene is built, and Start shows it again after
            // players spawn.
            Cursor.visible = false;
        }

        /// <summary>
        /// ToDictionary throws if two ItemData assets share an m_type. That would stop Init before
        /// the usable prefabs, spawn assets and voices load.
        /// </summary>
        private void LoadAssets()
        {
            ItemData[] allItems = Resources.LoadAll<ItemData>(ResourcePath.ITEMS);
            Debug.Log(string.Format("Loading {0} items...", allItems.Length));
            m_itemLookup = allItems.ToDictionary(item => item.m_type);
            foreach (var pair in m_itemLookup) {
                Debug.Log("Loaded item: " + pair.Key);
            }

            m_usablePrefabs = Resources.Load<UsablePrefabs>(ResourcePath.USABLES);

            Spawn.LoadAssets();

            Voice.Load();
        }

        /// <summary>The tiles of a plot laid out in tiles.</summary>
        private static List<Tile> Tiles(Rect plot)
        {
            // The rect's x runs along tile x and its y along tile z, and the casts truncate. For
            // example, Rect(2, 3, 2, 1) gives the tiles (2,3) and (3,3), since xMax is 4 and yMax
            // is 4.
            var tiles = new List<Tile>();
            for (int x = (int)plot.x; x < (int)plot.xMax; ++x) {
                for (int z = (int)plot.y; z < (int)plot.yMax; ++z) {
                    tiles.Add(new Tile(x, z));
                }
            }
            return tiles;
        }

        /// <summary>
        /// Set by ForceVictory. Update then treats the active mission as complete the next time it
        /// checks.
        /// </summary>
        private bool m_forceVictory = false;

        // ==================================================================================
        // 
        // Game Flow
        // 
        // ==================================================================================

        IEnumerator Start() 
        {
			// Every manager's Init here runs before the depot zone, windpumps, farm and mine are
			// added, and before PlayerInput and areas are set up.
			MapManager.Init();
			InputManager.Init(m_eventSystem);
            ResourceManager.Init();
            ZoneManager.Init();
            UsableManager.Init(m_usablePrefabs);
            ZoneManager.AddZoneTiles(ZoneType.Depot, Tiles(m_depot));
            m_windpumps.ForEach(UsableManager.CreateWindpump);
            // The farm starts in the growing season, on the integer corner and size of m_farm.
            Farm = new Farm(Farm.Season.Growing, (int)m_farm.x, (int)m_farm.y, (int)m_farm.width, (int)m_farm.height);
            // The entrance vector's x and y become the tile's x and z, matching how Tiles maps a
            // rect.
            Mines = new List<Mine> { new Mine(new Tile((int)m_mineEntrance.x, (int)m_mineEntrance.y), Tiles(m_mine)) };
            PlayerInput.Init();
            AreaManager.Init(m_dungeon);
            PerkManager.Init();

            // ShowVictory removes this registration again.
            InputManager.Add(m_playerInput);

            // In the editor, a scene started without the frontend gets a spoofed save and a
            // manifest from a ManifestSpoofer. If no spoofer exists, the error is logged and Start
            // stops there, as there is no mission to set up.
            if (Application.isEditor && Frontend.Manifest == null) {
                SpoofSave();
                var debugCampaign = FindObjectOfType<ManifestSpoofer>();
                if (debugCampaign == null) {
                    Debug.LogError("Loaded the game with neither the Frontend nor the Manifest Spoofer.");
                    yield break;
                }
                Frontend.Manifest = debugCampaign.CreateManifest();
            }

            // Save must exist here, coming from the frontend or from SpoofSave. In a non-debug
            // editor build SpoofSave returns without creating one.
            NewDifficulty(Save.m_difficulty);

            // The game counts as playing before the mission is chosen, so SetMission and
            // everything after it see IsPlaying as true.
            IsPlaying = true;
			IsGameEnded = false;
            SetMission(Frontend.Manifest.m_mission);

            // A module decides whether the game waits in pre-game, whether line of sight starts
            // on, and whether the HUD appears at once. Without a module the mask is off, pre-game
            // is on and the HUD shows immediately.
            if (m_missionModule != null) {
                IsPreGame = !Instance.MissionModule.ManualStartTime;
                PlayerInput.LOSMask.enabled = !m_missionModule.LOSStartOff;
                if (!m_missionModule.ManualHUDFadeIn) {
                    Game.UI.HUD.InstantIn();
                }
            }
            else {
                PlayerInput.LOSMask.enabled = false;
                IsPreGame = true;
                Game.UI.HUD.InstantIn();
            }

            // The pathfinding scan runs after the scene layout above and before any player is
            // spawned.
            AstarPath.active.Scan();
            // After spawning, the camera goes to a CameraTarget if the scene has one, and
            // otherwise to the spawned gang.
            SpawnPlayers();
            var camTarget = FindObjectOfType<CameraTarget>();
            if (camTarget != null) {
                PlayerInput.FocusCameraOnTransform(camTarget.transform);
            } else {
                PlayerInput.FocusCameraOnGang();
            }

            SetIntroTexts();

            // As soon as we load all dynamic elements, ensure the cursor becomes visible again.
            // (see Game.Awake)
            Cursor.visible = true;

            // OnGameReady goes to every root object of the active scene and all its children, once
            // setup is done.
            Broadcast("OnGameReady", null);
            Debug.Log("Game start");

            // Selection waits until the end of this frame, after players spawn and the intro texts
            // start.
            yield return new WaitForEndOfFrame();
            PlayerInput.SelectAllOnScreen();
        }

        /// <summary>
        /// The managers tick every frame, even after the game ends. Only the objective refresh and
        /// the mission check stop once IsGameEnded is set.
        /// </summary>
        void Update()
        {
			InputManager.Update();
			Time.Update();
			TrainManager.Update();
			CharacterVisibility.Update();

            if (m_activeMission != null && !IsGameEnded) {
                UpdateObjectives();

                // The mission's Check runs each frame until it reports Complete or Failure. Any
                // other state leaves the game running.
                MissionState state = m_forceVictory ? MissionState.Complete : m_activeMission.Check();
                if (state == MissionState.Complete) {
                    // EndGame runs first, pausing input and assessing results. Then the victory
                    // sequence starts, achievements are awarded, and the completed mission and
                    // stats are saved.
                    EndGame();
                    StartCoroutine(ShowVictory());
                    AwardMissionAchievements();
                    
                    // save the progress

                    Save.CompleteMission(m_activeMission);
                    Stats.Save();

                } else if (state == MissionState.Failure) {
                    // Defeat ends the game and shows the defeat sequence. Nothing is written to
                    // the save on this path.
                    EndGame();
                    StartCoroutine(ShowDefeat());
                }
            }
        }

        /// <summary>
        /// The final mission unlocks the campaign achievement, plus a second one when the save is
        /// on hard with permadeath. Any player at 10 health or less unlocks another, so health 10
        /// counts and 11 does not. An empty kill list unlocks a third.
        /// </summary>
        private void AwardMissionAchievements() {
            if (Mission.Data.Final) {
                SteamAchievements.Unlock(SteamAchievements.COMPLETE_CAMPAIGN);
                if (Game.Save.m_difficulty == Boomtown.Difficulty.Hard && Game.Save.m_permadeath) {
                    SteamAchievements.Unlock(SteamAchievements.COMPLETE_CAMPAIGN_HARD_PERMADEATH);
                }
            }
            if (PlayerInput.GetPlayers().Any(player => player.GetHealth() <= 10)) {
                SteamAchievements.Unlock(SteamAchievements.ESCAPE_ARTIST);
            }
            if (Stats.GameStats.m_kills.Count == 0) {
                SteamAchievements.Unlock(SteamAchievements.PARTTIME_PACIFIST);
            }
        }

        /// <summary>
        /// BroadcastMessage reaches each root and all its descendants. DontRequireReceiver means
        /// objects without a matching method are skipped without an error. Objects in other loaded
        /// scenes are not reached.
        /// </summary>
        public static void Broadcast(string message, object parameter = null) 
        {
            GameObject[] objects = SceneManager.GetActiveScene().GetRootGameObjects();
            foreach(GameObject obj in objects) {
                obj.BroadcastMessage(message, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// BeginTime is the reference for GetPlayTime. The line-of-sight mask turns on here, and
        /// the intro text starts fading before OnGameBegin is broadcast.
        /// </summary>
        public void BeginGame() {
            BeginTime = Time.GetGameTime();
            PlayerInput.LOSMask.enabled = true;
            MoveIntroTextToDefaultLayer();
            IsPreGame = false;
            Broadcast("OnGameBegin");
        }

        /// <summary>
        /// EndGame expects an active mission. SkipToMap is set for the frontend, input pauses, and
        /// results are assessed before OnGameEnd is broadcast.
        /// </summary>
        public void EndGame() {
            IsGameEnded = true;
            Frontend.SkipToMap = true;
            PlayerInput.Pause();
            m_activeMission.AssessResults();
            Broadcast("OnGameEnd");
        }

        /// <summary>
        /// BeginTime stays 0 until BeginGame runs, so before that this measures from game time
        /// zero.
        /// </summary>
        public static float GetPlayTime() {
            return Time.GetTimeSince(BeginTime);
        }

        /// <summary>
        /// An unknown name logs an error and leaves the active mission, the objective list and the
        /// other missions' active state untouched.
        /// </summary>
        private void SetMission(string name)
        {
            Mission mission;
            if (m_missions.TryGetValue(name, out mission))
            {
                m_activeMission = mission;

                Game.UI.ObjectiveList.Clear();
                // Each lambda captures its own objective because the foreach variable is fresh on
                // each pass. The queued Init calls run at the end of this frame.
                foreach (Objective objective in mission.Objectives) {
                    // Objectives are initialised at the end of the frame, after the event handlers
                    // below are attached.
                    StartCoroutine(InvokeNextFrame(() => { 
                        objective.Init();
                    }));
                    // Rows are added in objective order, so row i always shows objective i. The
                    // completion, incompletion, lock and update handlers depend on that index
                    // match.
                    var item = new ListViewIconsItemDescription();
                    item.Icon = Game.UI.ObjectiveList.DefaultItem.Icon.sprite;
                    item.Name = objective.Description;
                    objective.OnObjectiveLockChanged += HandleObjectiveLockChange;
                    objective.OnObjectiveComplete += HandleObjectiveCompletion;
                    objective.OnObjectiveIncomplete += HandleObjectiveIncompletion;
                    Game.UI.ObjectiveList.Add(item);
                }

                // Every other registered mission's GameObject is deactivated, so only the chosen
                // one stays live in the scene.
                foreach (var other in m_missions.Values) {
                    if (other != mission) {
                        other.gameObject.SetActive(false);
                    }
                }
            }
            else {
                Debug.LogError("No mission named " + name + " in scene " + SceneManager.GetActiveScene().name);
            }
        }

        /// <summary>
        /// Ends the game as if it had finished, which includes assessing results, then saves and
        /// returns to the frontend without any victory or defeat screen.
        /// </summary>
        public void AbortMission() {
            EndGame();
            ReturnToFrontend();
        }

        public void AssignModule(Module module) {
            m_missionModule = module;
        }

        /// <summary>
        /// WaitForEndOfFrame resumes at the end of the current frame, so the action runs after this
        /// frame renders, not at the start of the next one.
        /// </summary>
        public static IEnumerator InvokeNextFrame(Action action) {
            yield return new WaitForEndOfFrame();
            action();
        }

        /// <summary>
        /// The objective is found by reference in the active mission, and its index picks the
        /// matching row. Icon and text fade to the completed colour over one second and the subtext
        /// over 0.375 seconds, all ignoring time scale.
        /// </summary>
        private void HandleObjectiveCompletion(Objective completed) {
            int completedIndex = m_activeMission.Objectives.FindIndex(item => item == completed);
            var component = Game.UI.ObjectiveList.Components[completedIndex];
            component.Icon.sprite = SpriteRef.CompletedIcon;
            component.Icon.CrossFadeColor(SpriteRef.CompletedUITextColor, 1f, true, false);
            component.Text.CrossFadeColor(SpriteRef.CompletedUITextColor, 1f, true, false);
            var subtext = component.GetComponentInChildren<ObjectiveSubtext>();
            subtext.CrossFadeColor(SpriteRef.CompletedUITextColor, 0.375f, true, false);
        }

        /// <summary>
        /// Reverses HandleObjectiveCompletion with the same timings, restoring the normal icon and
        /// enabled colour.
        /// </summary>
        private void HandleObjectiveIncompletion(Objective incompleted) {
            int incompletedIndex = m_activeMission.Objectives.FindIndex(item => item == incompleted);
            var component = Game.UI.ObjectiveList.Components[incompletedIndex];
            component.Icon.sprite = SpriteRef.ObjectiveIcon;
            component.Icon.CrossFadeColor(SpriteRef.EnabledUITextColor, 1f, true, false);
            component.Text.CrossFadeColor(SpriteRef.EnabledUITextColor, 1f, true, false);
            var subtext = component.GetComponentInChildren<ObjectiveSubtext>();
            subtext.CrossFadeColor(SpriteRef.EnabledUITextColor, 0.375f, true, false);

        }

        /// <summary>
        /// Unlike the completion handlers, the colour is set at once with no fade. The row's
        /// ScreenReveal then plays.
        /// </summary>
        private void HandleObjectiveLockChange(Objective objective, bool locked) {
            int objectiveIndex = m_activeMission.Objectives.FindIndex(item => item == objective);
            var component = Game.UI.ObjectiveList.Components[objectiveIndex];
            Color color = locked ? SpriteRef.DisabledUITextColor : SpriteRef.EnabledUITextColor;
            component.Icon.color = color;
            component.Text.color = color;
            var subtext = component.GetComponentInChildren<ObjectiveSubtext>();
            subtext.color = color;
            component.GetComponent<ScreenReveal>().Reveal();
        }

        /// <summary>
        /// Each frame, every objective's current text is copied into its row's subtext, using the
        /// same index for the objective and the row.
        /// </summary>
        private void UpdateObjectives() {
            for (int i = 0; i < m_activeMission.Objectives.Count; i++) {
                Objective objective = m_activeMission.Objectives[i];
                var component = Game.UI.ObjectiveList.Components[i];
                var subtext = component.GetComponentInChildren<ObjectiveSubtext>();
                subtext.text = objective.UpdatedText;
            }
        }

        /// <summary>
        /// The fog tint and line-of-sight change show first. Then, after 1.5 real seconds, game
        /// time pauses, player input is removed and the HUD is replaced by the victory screen.
        /// </summary>
        private IEnumerator ShowVictory()
        {
            Debug.Log("Mission Complete");
            Game.UI.TacticalHUD.SetCustomFogColor(SpriteRef.VictoryFogColor, 0.5f);
            PlayerInput.LOSMask.enabled = false;
            yield return new WaitForSecondsRealtime(1.5f);
            Time.Pause();
            InputManager.Remove(m_playerInput);
            DisableHUD();
            Game.UI.VictoryScreen.TransitionIn();
        }

        /// <summary>
        /// Follows the same steps as ShowVictory, except that player input stays registered with
        /// the input manager.
        /// </summary>
        private IEnumerator ShowDefeat()
        {
            Debug.Log("Mission Failed");
            Game.UI.TacticalHUD.SetCustomFogColor(SpriteRef.DefeatFogColor, 0.5f);
            PlayerInput.LOSMask.enabled = false;
            yield return new WaitForSecondsRealtime(1.5f);
            Time.Pause();
            DisableHUD();
            Game.UI.DefeatScreen.TransitionIn();
        }

        /// <summary>
        /// The anchor takes the camera's x and z at height 1. The population count is the number of
        /// CharacterSpawn objects set to spawn at game start. The town name starts revealing after
        /// 0.5 seconds and the population after 1.5.
        /// </summary>
        private void SetIntroTexts() {
            Vector3 camPos = PlayerInput.Camera.transform.position;
            camPos.y = 1f;
            m_introTextAnchor.position = camPos;

            m_townName.enabled = true;
            m_townName.text = Frontend.Manifest.m_town;
            m_population.enabled = true;
            m_population.text = "Population " + FindObjectsOfType<CharacterSpawn>().Count(spawn => spawn.SpawnsOnGameStart);

            m_introTextTimers.Add(StartCoroutine(IntroTextReveal(m_townName, 0.5f)));
            m_introTextTimers.Add(StartCoroutine(IntroTextReveal(m_population, 1.5f)));
        }

        /// <summary>
        /// Alpha rises by one per real second. While alpha is above the shown fraction, one more
        /// character appears per frame. With 10 characters and alpha at 0.35, characters are added
        /// until 4 show, since 0.35 &gt; 0.3 but not &gt; 0.4. The loop ends once alpha reaches 1
        /// and all characters show.
        /// </summary>
        IEnumerator IntroTextReveal(TMP_Text text, float delay) {
            text.alpha = 0;
            text.maxVisibleCharacters = 0;
            yield return new WaitForSecondsRealtime(delay);
            int length = text.textInfo.characterCount;
            while (text.alpha < 1f || text.maxVisibleCharacters < length) {
                yield return new WaitForEndOfFrame();
                text.alpha += UnityEngine.Time.unscaledDeltaTime * 1f;
                if (text.alpha > (float)text.maxVisibleCharacters / length) {
                    text.maxVisibleCharacters += 1;
                }
            }
        }

        /// <summary>
        /// Fades alpha by one per real second after the delay, then sets it to exactly 0 so an
        /// overshoot below zero does not remain.
        /// </summary>
        IEnumerator IntroTextHide(TMP_Text text, float delay) {
            yield return new WaitForSecondsRealtime(delay);
            while (text.alpha > 0) {
                yield return new WaitForEndOfFrame();
                text.alpha -= UnityEngine.Time.unscaledDeltaTime * 1f;
            }
            text.alpha = 0;
        }

        /// <summary>
        /// Layer 0 is Unity's Default layer. The running reveal coroutines stop before the hides
        /// start, so the two never fight over alpha.
        /// </summary>
        public void MoveIntroTextToDefaultLayer() {
            m_townName.gameObject.layer = 0;
            m_population.gameObject.layer = 0;
            m_introTextTimers.ForEach(StopCoroutine);
            m_introTextTimers.Add(StartCoroutine(IntroTextHide(m_townName, 0f)));
            m_introTextTimers.Add(StartCoroutine(IntroTextHide(m_population, 0f)));
        }

        public void EnableHUD() {
            Game.UI.HUD.InstantIn();
        }

        public void DisableHUD() {
            Game.UI.HUD.InstantOut();
        }

        /// <summary>
        /// Builds a copy of the modal prompt template with Yes and No buttons, in that order, each
        /// bound to its given func.
        /// </summary>
        public void ShowYesNoPrompt(string title, string message, Func<bool> yesFunc, Func<bool> noFunc) {
            Dialog dialog = Game.UI.HUD.ModalPrompt.Template();
            DialogActions dialogActions = new DialogActions();
            dialogActions.Add("Yes", yesFunc);
            dialogActions.Add("No", noFunc);
            dialog.Show(title, message, dialogActions, null, null, null, true, null, Color.clear, null);
        }

        /// <summary>
        /// FindObjectsOfType returns only active behaviours, so coroutines on inactive objects keep
        /// running. That includes this Game, whose intro text coroutines stop. The listed databases
        /// are then reset.
        /// </summary>
        private void Clear()
        {
			Time.Clear();

            MonoBehaviour[] behaviours = FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour component in behaviours) {
                component.StopAllCoroutines();
            }
            Database<Character>     .Reset();
            Database<Seat>          .Reset();
            Database<Door>          .Reset();
            Database<Item>          .Reset();
            Database<CoverNode>     .Reset();
        }

        /// <summary>
        /// The save is written before Clear, and IsPlaying stays true until the frontend has been
        /// told the game is over.
        /// </summary>
        public void ReturnToFrontend() 
        {
            Save.Save();
            Clear();
            Frontend.Instance.ReturningFromGame();
            IsPlaying = false;
        }

        /// <summary>
        /// After Clear and a stats reset, the same scene loads again by name, and the new scene's
        /// Game takes over Instance in Awake.
        /// </summary>
        public void Reload() 
        {
            Clear();
            Stats.Reset();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        // ==================================================================================
        // 
        // Characters
        // 
        // ==================================================================================

        // Spawn character prefab
        private void SpawnPlayers() 
        {
            // Player spawns are sorted first. Each manifest agent is then matched to the save
            // character with the same id, and a spawn that returns Character.Invalid is skipped.
            Debug.Log("Spawning " + Frontend.Manifest.m_agents.Count + " players");

            Spawn.SortQueuePlayerSpawns();
            foreach (Manifest.Agent agent in Frontend.Manifest.m_agents) {
                var save = Save.m_characters.Find(cs => cs.m_id == agent.m_id);
                Debug.Log("Spawning " + save.m_name.First);
                Character character = Spawn.Player(save);
                if (character != Character.Invalid) {
                    PlayerInput.AddCharacter(character, false);
                    character.Controller.SetPlayer();
                }
            }
        }


        // ==================================================================================
        // 
        // Developer Tools
        // 
        // ==================================================================================

        public void Command(string command) {
            // Words are split on single spaces. The first names the target manager and the second
            // a public method on it. Exactly three words pass the third as one string argument,
            // and two or four or more words pass no arguments.
            string[] args = command.Split(' ');
            if (args.Length < 2) {
                Debug.Log("Invalid command");
                return;
            }

            string target = args[0];
            switch(target) {
                case "MapManager": {
                        var method = typeof(MapManager).GetMethod(args[1]);
                        object[] parameters = args.Length == 3 ? new object[] { args[2] } : null;
                        method.Invoke(Game.MapManager, parameters);
                        break;
                    }
                case "TrainManager": {
                        var method = typeof(TrainManager).GetMethod(args[1]);
                        object[] parameters = args.Length == 3 ? new object[] { args[2] } : null;
                        method.Invoke(Game.TrainManager, parameters);
                        break;
                    }
                default: {
                        Debug.Log("Invalid command target");
                        break;
                    }
            }
            
        }

        /// <summary>
        /// This sets Unity's global time scale directly, not the game's TimeManager. The unscaled
        /// fades above and the real-time waits ignore it.
        /// </summary>
        public void SetTimeScale(float timeScale) {
            UnityEngine.Time.timeScale = timeScale;
        }

        /// <summary>
        /// Opens the instructions page from the streaming assets folder through a file URL.
        /// </summary>
        public static void OpenManual() {
            Application.OpenURL("file://" + Application.streamingAssetsPath + "/instructions.html");
        }

        /// <summary>
        /// Count is not a category. It sizes the flag array, so any new category goes before it.
        /// </summary>
        public enum DebugCategory : int {
            AI,
            Movement,
            Combat,
            Interaction,

            Count
        }

        public struct _DebugFlags
        {
            public bool Deathless { get; set; }
        }
        public _DebugFlags DebugFlags;

        /// <summary>
        /// One flag per category, all false at start and shared by every Game.
        /// </summary>
        private static bool[] debugCategory = new bool[(int)DebugCategory.Count];

        /// <summary>
        /// Logs only when the category's flag is on, prefixed with the object's name in brackets.
        /// </summary>
        public static void Log(DebugCategory category, MonoBehaviour obj, string text) {
            if (debugCategory[(int)category]) {
                Debug.Log(string.Format("[{0}] {1}", obj.name, text));
            }
        }

        public static bool IsDebugging(DebugCategory category) {
            return debugCategory[(int)category];
        }

        /// <summary>
        /// This is an instance method, but it flips the shared static flag, so the change survives
        /// a new Instance.
        /// </summary>
        public void ToggleDebug(DebugCategory category) {
            debugCategory[(int)category] = !debugCategory[(int)category];
        }

        /// <summary>
        /// The flag is never reset here, so every later check reports victory until a new Game is
        /// created.
        /// </summary>
        public void ForceVictory() {
            m_forceVictory = true;
        }

        /// <summary>
        /// Slots for UI widgets. Game fills only MarkerManager (in LoadFramework), so each other
        /// entry is null until set. Tip is a field, the rest are properties.
        /// </summary>
        public static class UI
        {
            public static HUD HUD { get; set; }
            public static PauseMenu PauseMenu { get; set; }
            public static AvatarManager AvatarManager { get; set; }
            public static POIManager POIManager { get; set; }
            public static MarkerManager MarkerManager { get; set; }
            public static CharacterWidgetManager CharacterWidgetManager { get; set; }
            public static TacticalHUD TacticalHUD { get; set; }
            public static ObjectiveBanner ObjectiveBanner { get; set; }
            public static ObjectiveTimer ObjectiveTimer { get; set; }
            public static ActionBar ActionBar { get; set; }
            public static Dialog ModalPrompt { get; set; }
            public static VictoryScreen VictoryScreen { get; set; }
            public static DefeatScreen DefeatScreen { get; set; }
            public static EndScreen EndScreen { get; set; }
            public static HelpScreen HelpScreen { get; set; }
            public static ListViewIcons ObjectiveList { get; set; }
            public static WantedManager WantedManager { get; set; }
            public static TipManager Tip;
            public static BonusBanner BonusBanner { get; set; }
            public static NicknameBanner NicknameBanner { get; set; }
        }

        // ==================================================================================
        // 
        // Currently around Game
        // 
        // ==================================================================================

        public static GameDifficulty Difficulty { get; private set; }
       
        /// <summary>
        /// Start calls this with the save's difficulty before the mission is chosen.
        /// </summary>
        public static void NewDifficulty(Difficulty difficulty)
        {
            Difficulty = new GameDifficulty(difficulty);
        }

        /// <summary>
        /// Created on first read and then shared. Nothing here resets it when a scene reloads.
        /// </summary>
        private static GameState m_state;
        public static GameState State {
            get {
                if (m_state == null) {
                    m_state = new GameState();
                }
                return m_state;
            }
        }

        /// <summary>
        /// Loads every MissionData under the missions resource path on first read. FindMissionData
        /// matches by name and returns null when none matches.
        /// </summary>
        private static List<MissionData> m_campaign;
        public static List<MissionData> Campaign {
            get {
                if (m_campaign == null) {
                    LoadMissionList();
                }
                return m_campaign;
            }
        }

        public static MissionData FindMissionData(MissionSave save) {
            return Campaign.Find(mission => mission.Name == save.m_name);
        }
        
        private static void LoadMissionList() {
            m_campaign = Resources.LoadAll<MissionData>(ResourcePath.MISSIONS).ToList();
        }

        /// <summary>
        /// Both the getter and the setter go through Instance, so they need a Game to exist. The
        /// static value changes when a newer Game takes over.
        /// </summary>
        private PlayerInput m_playerInput;
        public static PlayerInput PlayerInput {
            get { return Instance.m_playerInput; }
            set { Instance.m_playerInput = value; }
        }

        // Save management
        #region SaveManagement
        public static GameSave Save { get; private set; }

        public static void NewSave() {
            Save = new GameSave();
        }

        /// <summary>
        /// OnGameSaveLoaded is broadcast only after the loaded save replaces the current one.
        /// </summary>
        public static void LoadSave(string name) {
            Save = SaveSystem.LoadGame(name);
            Broadcast("OnGameSaveLoaded");
        }

        /// <summary>
        /// Does nothing outside debug builds. Otherwise it replaces the save with fixed gang data,
        /// four preset characters, a fixed mission list and freshly generated prospects, then
        /// broadcasts OnGameSaveLoaded like LoadSave.
        /// </summary>
        public static void SpoofSave() {
            if (!Debug.isDebugBuild) {
                return;
            }

            Save = new GameSave();

            Save.m_gang = "Red River Morons";
            Save.m_bounty = 500000;
            Save.m_money = 25000;
            Save.m_difficulty = Boomtown.Difficulty.Easy;
            Save.m_permadeath = true;

            // characters
            {
                var character = new CharacterSave();
                character.m_name = new Character.Name();
                character.m_name.First = "Walt"; character.m_name.Last = "Brennan";
                character.m_gender = Character.Gender.Male;
                character.m_appearance = AppearanceGenerator.GenerateOutlaw(Character.Gender.Male);
                character.m_xp = 4900;
                character.m_health = 40;
                character.m_accuracy = 60;
                character.m_dexterity = 35;
                character.m_evasion = 45;
                character.m_perks = new string[] { "Pocket Sand", "Knife Throw", "Bribery", "Ricochet" };
                character.m_tag = "Founder";
                Save.m_characters.Add(character);
            }
            {
                var character = new CharacterSave();
                character.m_name = new Character.Name();
                character.m_name.First = "Mara"; character.m_name.Last = "Voss";
                character.m_gender = Character.Gender.Female;
                character.m_appearance = AppearanceGenerator.GenerateOutlaw(Character.Gender.Female);
                character.m_xp = 7500;
                character.m_health = 45;
                character.m_accuracy = 35;
                character.m_dexterity = 70;
                character.m_evasion = 65;
                character.m_perks = new string[] { "Remedy", "Loot Corpse", "Pocket Sand", "Knife Throw" };
                character.m_tag = "Recruited on July 15, 2017";
                Save.m_characters.Add(character);
            }
            {
                var character = new CharacterSave();
                character.m_name = new Character.Name();
                character.m_name.First = "Eli"; character.m_name.Last = "Hartley";
                character.m_gender = Character.Gender.Male;
                character.m_appearance = AppearanceGenerator.GenerateOutlaw(Character.Gender.Male);
                character.m_xp = 5000;
                character.m_health = 75;
                character.m_accuracy = 25;
                character.m_dexterity = 60;
                character.m_evasion = 55;
                character.m_perks = new string[] { "Speed Load", "Pocket Sand", "Dual Wield", "Knife Throw" };
                character.m_tag = "Recruited on July 16, 2017";
                Save.m_characters.Add(character);
            }
            {
                var character = new CharacterSave();
                character.m_name = new Character.Name();
                character.m_name.First = "Nimbus"; character.m_name.Last = "Sausage";
                character.m_gender = Character.Gender.Male;
                character.m_appearance = AppearanceGenerator.GenerateOutlaw(Character.Gender.Male);
                character.m_xp = 5000;
                character.m_health = 80;
                character.m_accuracy = 45;
                character.m_dexterity = 15;
                character.m_evasion = 75;
                character.m_perks = new string[] { "Adrenaline", "Bribery", "Play Dead", "Knife Throw" };
                character.m_tag = "Recruited on July 23, 2017";
                Save.m_characters.Add(character);
            }

            // Each mission is added as a save entry holding only its name.
            Save.m_missions.Add(new MissionSave() { m_name = "Flashback" });
            Save.m_missions.Add(new MissionSave() { m_name = "Rivalry Shootout" });
            Save.m_missions.Add(new MissionSave() { m_name = "High Noon Heist" });
            Save.m_missions.Add(new MissionSave() { m_name = "Distress Call" });
            Save.m_missions.Add(new MissionSave() { m_name = "Nearly Separated" });
            Save.m_missions.Add(new MissionSave() { m_name = "Safe Passage" });
            Save.m_missions.Add(new MissionSave() { m_name = "Muddy Job" });
            Save.m_missions.Add(new MissionSave() { m_name = "Jailbreak" });
            Save.m_missions.Add(new MissionSave() { m_name = "Early Arrival" });
            Save.m_missions.Add(new MissionSave() { m_name = "Swift Silence" });
            Save.m_missions.Add(new MissionSave() { m_name = "Hostile Takeover" });
            Save.m_missions.Add(new MissionSave() { m_name = "Dead Or Alive" });
            Save.m_missions.Add(new MissionSave() { m_name = "Bloodbath" });
            Save.m_missions.Add(new MissionSave() { m_name = "Returned Favor" });
            Save.m_missions.Add(new MissionSave() { m_name = "Final Boarding" });
            Save.m_missions.Add(new MissionSave() { m_name = "Snakehead" });
            Save.m_missions.Add(new MissionSave() { m_name = "Lone Liberation" });
            Save.m_missions.Add(new MissionSave() { m_name = "Cold Hard Cash" });
            Save.m_missions.Add(new MissionSave() { m_name = "Surrounded" });
            Save.m_missions.Add(new MissionSave() { m_name = "Heir Apparent" });
            Save.m_missions.Add(new MissionSave() { m_name = "Marshal Mandate" });
            Save.m_missions.Add(new MissionSave() { m_name = "Highway Robbery" });
            Save.m_missions.Add(new MissionSave() { m_name = "Great Escape" });
            Save.m_missions.Add(new MissionSave() { m_name = "Ultimatum" });

            // GenerateProspects adds to Save, so it must run after the new save is assigned above.
            GenerateProspects();

            Broadcast("OnGameSaveLoaded");
        }

        // Generates characters and adds them to the member prospects of the user's current save
        private static List<int> PROSPECTS = new List<int> { 200, 300, 600, 900, 1200, 2400, 3600, 6000, 9000, 12000 };
        /// <summary>
        /// Appends one prospect per entry in PROSPECTS, ten in all. Each gets a random gender, a
        /// name and appearance to match, four distinct perks and that entry's XP. Its cost is
        /// looked up from the rank the XP reaches.
        /// </summary>
        public static void GenerateProspects()
        {
            for (int i = 0; i < PROSPECTS.Count; ++i)
            {
                var prospect = new CharacterSave();
                var gender = Character.RandomGender();
                prospect.m_gender = gender;
                prospect.m_name = NameGenerator.Generate(gender);
                prospect.m_appearance = AppearanceGenerator.GenerateOutlaw(gender);
                prospect.m_perks = GeneratePerks();
                prospect.GiveXP(PROSPECTS[i]);
                prospect.m_cost = CharacterSave.Assessor.RankToCost[prospect.Assess.CurrentRank];
                Save.m_prospects.Add(prospect);
            }
        }

        #endregion

        #region SettingsManagement
        /// <summary>
        /// Null until CreateSettings or LoadSettings runs. Init creates defaults when none exist
        /// yet.
        /// </summary>
        public static GameSettings Settings { get; private set; }

        // the path of the file in which settings are saved, i.e. in Appdata or user folder
        private static string _filepath;
        /// <summary>
        /// Combined once with the persistent data folder and then cached.
        /// </summary>
        public static string FilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_filepath))
                {
                    _filepath = Path.Combine(Application.persistentDataPath, "settings.xml");
                }
                return _filepath;
            }
        }

        public static void CreateSettings()
        {
            Settings = new GameSettings();
        }

        // Attempts to load a settings file
        public static void LoadSettings()
        {
            // A missing file gets default settings, which are also written at once so the file
            // exists next time.
            if (System.IO.File.Exists(FilePath))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(GameSettings));
                FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // With no resolver, the reader does not fetch external resources that the file
                // refers to.
                readerSettings.XmlResolver = null;
                XmlReader reader = XmlReader.Create(stream, readerSettings);
                // The as cast leaves Settings null if the file does not hold a GameSettings. A
                // malformed file throws, after the streams are closed.
                try
                {
                    Settings = serializer.Deserialize(reader) as GameSettings;
                }
                finally
                {
                    reader.Close();
                    stream.Close();
                }
            }
            else
            {
                CreateSettings();
                SaveSettings();
            }
        }

        /// <summary>
        /// Serialises the current Settings to settings.xml in the persistent data folder, replacing
        /// any earlier file.
        /// </summary>
        public static void SaveSettings()
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(GameSettings));
            TextWriter writer = new StreamWriter(Path.Combine(Application.persistentDataPath, "settings.xml"));
            serializer.Serialize(writer, Settings);
            writer.Close();
        }
        #endregion

        public static AreaAssets AreaAssets { get; set; }

        public static PerkAssets PerkAssets { get; set; }

        /// <summary>
        /// Perk names available at each rank: three perks for ranks one to three, and two for rank
        /// four.
        /// </summary>
        public static readonly Dictionary<CharacterSave.Assessor.Rank, List<string>> PerksByRank =
            new Dictionary<CharacterSave.Assessor.Rank, List<string>>() {
                {CharacterSave.Assessor.Rank.One,   new List<string> {Perk_Rattle.Name,         Perk_Ricochet.Name,     Perk_FastSecure.Name} },
                {CharacterSave.Assessor.Rank.Two,   new List<string> {Perk_LootCorpse.Name,     Perk_PlayDead.Name,     Perk_FastLoader.Name} },
                {CharacterSave.Assessor.Rank.Three, new List<string> {Perk_Bribery.Name,        Perk_KnifeThrow.Name,   Perk_Remedy.Name} },
                {CharacterSave.Assessor.Rank.Four,  new List<string> {Perk_PocketSand.Name,     Perk_DualWield.Name} }
            };

        /// <summary>
        /// Random.Range with ints excludes its maximum, so a rank with 3 perks picks index 0, 1 or
        /// 2.
        /// </summary>
        private static string RandomPerk(CharacterSave.Assessor.Rank rank) {
            int n = PerksByRank[rank].Count;
            return PerksByRank[rank][UnityEngine.Random.Range(0, n)];
        }
        
        /// <summary>
        /// Fills four slots one by one, each checked against the ones already chosen. The empty
        /// slots are null, so only real names count as repeats.
        /// </summary>
        public static string[] GeneratePerks() {
            var list = new string[4];
            for (int i = 0; i < 4; ++i) {
                list[i] = UniqueRandom(list);
            }
            return list;
        }

        /// <summary>
        /// Draws again on a repeat, so PerkFactory.Random must be able to return at least four
        /// different names for GeneratePerks to finish.
        /// </summary>
        private static string UniqueRandom(string[] list) {
            var perk = PerkFactory.Random();
            if (list.Contains(perk)) {
                perk = UniqueRandom(list);
            }
            return perk;
        }

        /// <summary>
        /// Created with the Game and exposed read-only. A reloaded scene's Game starts with a new
        /// set.
        /// </summary>
        private GameplayMods m_gameplayMods = new GameplayMods();
        public GameplayMods GameplayMods { get { return m_gameplayMods; } }

    }
}
