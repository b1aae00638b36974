using System.Collections.Generic;
using Facepunch.Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    /// <summary>
    /// The front end: title menu, prompts, the new-game screen and the campaign map. It is kept
    /// across the mission scene so the mission can hand back to it; the front end that wakes with
    /// the reloaded front-end scene replaces the kept one, whose screens went with the old scene.
    /// </summary>
    public class Frontend : MonoBehaviour
    {
        [System.Serializable]
        public class ColorSet
        {
            public Color LightActiveText = new Color(0.93f, 0.89f, 0.80f);
            public Color LightDisabledText = new Color(0.5f, 0.48f, 0.44f);
            public Color LightHighlightText = new Color(0.32f, 0.75f, 0.85f);
            public Color ModalBackground = new Color(0f, 0f, 0f, 0.75f);
            public Color Gold = new Color(1f, 0.84f, 0f);
            public Color Silver = new Color(0.75f, 0.75f, 0.75f);
            public Color Bronze = new Color(0.8f, 0.5f, 0.2f);
        }

        [System.Serializable]
        public class IconSet
        {
            public Sprite Easy;
            public Sprite Normal;
            public Sprite Hard;
            public Sprite Delete;
            /// <summary>
            /// Indexed by weapon: 0 revolver, 1 rifle, 2 shotgun.
            /// </summary>
            public Sprite[] Weapons;
            public Sprite[] DottedWeapons;
            public Sprite LockedMission;
            public Sprite UnlockedMission;
            public Sprite GoldMedal;
            public Sprite SilverMedal;
            public Sprite BronzeMedal;
        }

        private const uint STEAM_APP_ID = 480;
        private const float FADE_IN_TIME = 1f;

        public static Frontend Instance { get; private set; }
        public static Manifest Manifest { get; set; }
        public static bool SkipToMap { get; set; }
        public static TimeManager Time { get; private set; }
        public static ColorSet Colors { get { return Instance.m_colors; } }
        public static IconSet Icons { get { return Instance.m_icons; } }

        // Survive the scene loads: the front-end scene to come back to, and whether it is a return.
        private static string m_sceneName;
        private static bool m_returningFromGame;

        [SerializeField] private ColorSet m_colors;
        [SerializeField] private IconSet m_icons;
        [SerializeField] private FrontendMusicController m_music;
        [SerializeField] private EventSystem m_eventSystem;
        [SerializeField] private List<Town> m_towns;

        [SerializeField] private MenuScreen m_titleScreen;
        [SerializeField] private NewGameScreen m_newGameScreen;
        [SerializeField] private WorldScreen m_worldScreen;

        [SerializeField] private DifficultySelection m_difficultySelection;
        [SerializeField] private GameLoader m_gameLoader;
        [SerializeField] private OptionsBox m_optionsBox;
        [SerializeField] private NameChanger m_nameChanger;
        [SerializeField] private PopupTip m_popupTip;
        [SerializeField] private Dialog m_deletePrompt;
        [SerializeField] private Texture2D m_helpCursor;

        private MenuScreen m_currentScreen;
        private GameObject m_openPrompt;
        private Dialog m_openDeletePrompt;
        private PerkTips m_perkTips;

        public FrontendMusicController Music { get { return m_music; } }
        public List<Town> Towns { get { return m_towns; } }
        public EventSystem Event { get { return m_eventSystem; } }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(Instance.gameObject);
            }
            else
            {
                m_sceneName = gameObject.scene.name;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);

            Time = new TimeManager();
            // Clear starts the timer ids at 1, so an unset timer id of 0 never cancels a live one.
            Time.Clear();

            if (Client.Instance == null)
            {
                new Client(STEAM_APP_ID);
            }
            Game.LoadSettings();

            m_currentScreen = m_titleScreen;
        }

        private void Start()
        {
            if (m_returningFromGame)
            {
                m_returningFromGame = false;
                if (SkipToMap)
                {
                    GoToWorldScreen();
                }
                Game.Broadcast("OnReturnFromMission");
            }
        }

        private void Update()
        {
            Time.Update();
        }

        // Title menu

        public void NewGame()
        {
            OpenPrompt(m_difficultySelection.gameObject);
            m_difficultySelection.Init();
        }

        public void LoadGame()
        {
            OpenPrompt(m_gameLoader.gameObject);
            m_gameLoader.Init();
        }

        public void Options()
        {
            OpenPrompt(m_optionsBox.gameObject);
            m_optionsBox.Init();
        }

        public void Quit()
        {
            Application.Quit();
        }

        // Screens

        public void StartGame(Difficulty difficulty, bool permadeath)
        {
            m_newGameScreen.PendingDifficulty = difficulty;
            m_newGameScreen.Permadeath = permadeath;
            ShowScreen(m_newGameScreen);
        }

        public void GoToWorldScreen()
        {
            ShowScreen(m_worldScreen);
        }

        public void DefaultBack()
        {
            ShowScreen(m_titleScreen);
        }

        private void ShowScreen(MenuScreen screen)
        {
            m_currentScreen.TransitionOut();
            m_currentScreen = screen;
            screen.TransitionIn();
        }

        /// <summary>
        /// Loads the manifest's town. The front-end music stops; this object and the manifest stay.
        /// </summary>
        public void LoadLevel()
        {
            m_music.gameObject.SetActive(false);
            SceneManager.LoadScene(Manifest.m_town);
        }

        /// <summary>
        /// Reloads the front-end scene with time running again. Its new front end goes on to the
        /// map when SkipToMap is set, and tells the scene "OnReturnFromMission".
        /// </summary>
        public void ReturningFromGame()
        {
            UnityEngine.Time.timeScale = 1f;
            m_returningFromGame = true;
            SceneManager.LoadScene(m_sceneName);
        }

        // Prompts

        private void OpenPrompt(GameObject prompt)
        {
            m_openPrompt = prompt;
            prompt.SetActive(true);
        }

        public void ClosePrompt()
        {
            m_openPrompt.SetActive(false);
            m_openPrompt = null;
        }

        public void ShowNameChanger(CharacterSave save)
        {
            OpenPrompt(m_nameChanger.gameObject);
            m_nameChanger.Init(save);
        }

        public Dialog CreateDeletePrompt()
        {
            m_openDeletePrompt = m_deletePrompt.Template();
            return m_openDeletePrompt;
        }

        public void CloseDeletePrompt()
        {
            Destroy(m_openDeletePrompt.gameObject);
        }

        public void ShowTip(string title, string content, Sprite icon)
        {
            var tip = (PopupTip)m_popupTip.Template();
            tip.Show(title, content, icon: icon, modal: true, modalColor: Colors.ModalBackground);
        }

        public void OnPopupClose(PopupTip popup)
        {
            Destroy(popup.gameObject);
            SetNormalCursor();
        }

        /// <summary>
        /// The tip text of a talent, or an empty string when the tips asset has none for it.
        /// </summary>
        public string FindPerkTip(string perkName)
        {
            if (m_perkTips == null)
            {
                m_perkTips = Resources.Load<PerkTips>(ResourcePath.PERK_TIPS);
            }
            PerkTip tip = m_perkTips.m_tips.Find(t => t.m_name == perkName);
            return tip != null ? tip.m_tip : string.Empty;
        }

        // Cursors

        public void SetHelpCursor()
        {
            Cursor.SetCursor(m_helpCursor, Vector2.zero, CursorMode.Auto);
        }

        public void SetNormalCursor()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        // Presentation

        public static Color MedalToColor(Medal medal)
        {
            switch (medal)
            {
                case Medal.Gold: return Colors.Gold;
                case Medal.Silver: return Colors.Silver;
                case Medal.Bronze: return Colors.Bronze;
                default: return Colors.LightDisabledText;
            }
        }

        public static Sprite GetMedalIcon(Medal medal)
        {
            switch (medal)
            {
                case Medal.Gold: return Icons.GoldMedal;
                case Medal.Silver: return Icons.SilverMedal;
                case Medal.Bronze: return Icons.BronzeMedal;
                default: return Icons.UnlockedMission;
            }
        }

        /// <summary>
        /// Starts the graphic transparent and fades it in on unscaled time.
        /// </summary>
        public static void FadeInGraphic(Graphic graphic)
        {
            graphic.canvasRenderer.SetAlpha(0f);
            graphic.CrossFadeAlpha(1f, FADE_IN_TIME, true);
        }
    }
}
