/*
 * Runs the new-game intro. The player types a gang name, picks a founder from generated candidates
 * and picks a trait from a dropdown, and the screen then builds a save and a one-mission manifest
 * and loads the level. TransitionIn starts the flow. Update drives the name prompt every frame and
 * calls InquireFirstMember once a valid name is confirmed, while the UI callbacks OnNameEdited,
 * CharacterSelected and OnAdjectiveChosen advance the later stages. Coroutines with realtime waits
 * stage the story text, and m_gangName, m_characterSaves and m_selectedIndex carry the choices
 * through to LoadTutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    public class NewGameScreen : MenuScreen
    {
        [SerializeField]
        private Text m_namePrompt;
        [SerializeField]
        private InputField m_nameInput;
        [SerializeField]
        private Text m_tip;
        [SerializeField]
        private Text m_initialCharTitle;
        [SerializeField]
        private ListViewIcons m_availableCharacters;
        [SerializeField]
        private Text m_characterName;
        [SerializeField]
        private Text m_storyline1;
        [SerializeField]
        private Text m_storyline2;
        [SerializeField]
        private Dropdown m_adjective;
        [SerializeField]
        private Text m_finalPrompt;
        /// <summary>
        /// Selectable on this same object, fetched in Awake; selecting it takes focus away from the
        /// dropdown once a trait is chosen.
        /// </summary>
        private Selectable m_deselect;

        [SerializeField]
        private Color m_adjectiveOnColor;
        [SerializeField]
        private Color m_adjectiveOffColor;

        /// <summary>
        /// Update copies the input field's text here every frame, and LoadTutorial stores this
        /// value as the gang name.
        /// </summary>
        private string m_gangName = string.Empty;

        private const string m_namePromptPreText = "This is the legend of the <color=#52BEDAFF>";
        private const string m_namePromptPostText = "_</color>";
        /// <summary>
        /// Both endings close the colored name. The clear variant still emits the underscore, but
        /// inside a zero-alpha color tag, so the blinking caret does not shift the prompt's layout.
        /// </summary>
        private const string m_namePromptPostTextClear = "</color><color=#FFFFFF00>_</color>";

        /// <summary>
        /// True from InquireGangName until a valid name is confirmed; it gates both the caret and
        /// the Enter check in Update.
        /// </summary>
        private bool m_enteringName;
        /// <summary>
        /// Minimum gang name length: "Bo" is rejected, "Bob" is accepted.
        /// </summary>
        private const int m_minCharacterName = 3;
        /// <summary>
        /// Seconds ShowTip waits before it starts fading a tip in.
        /// </summary>
        private const float m_tipDelay = 5f;
        private uint m_tipTimer;

        /// <summary>
        /// Founder candidates built by GenerateCharacters; a list position here matches the list
        /// view item's Value and m_selectedIndex.
        /// </summary>
        private List<CharacterSave> m_characterSaves;
        private const string m_characterNamePreText = "none other than ";
        private const string m_storyLine1_male = "It was rumored he was the ";
        private const string m_storyLine1_female = "It was rumored she was the ";
        private const string m_storyLine2 = "gunslinger in the West";
        private const string m_storyLine3 = "And the story goes...";

        private string m_namePromptTip = "enter a name for the gang";
        private string m_nameConfirmTip = "press enter to confirm gang name";
        private string m_founderCreationTip = "select the founder of the gang";
        private string m_finalTip = "press any key to start";
        private string m_loadingTip = "recounting the past...";
        private string m_nameTooShortTip = "entered name is too short";
        private string m_nameExistsTip = " is an existing gang";

        /// <summary>
        /// Names of existing saves, fetched when name entry starts; any exact match blocks
        /// confirmation.
        /// </summary>
        private List<string> m_existingNames;
        private int m_selectedIndex;

        /// <summary>
        /// LoadTutorial copies these into the new save, so callers set them before the adjective is
        /// chosen.
        /// </summary>
        public Difficulty PendingDifficulty { get; set; }
        public bool Permadeath { get; set; }
        public List<CharacterSave> CharacterSaves { get { return m_characterSaves; } }

        protected override void Awake()
        {
            base.Awake();
            m_deselect = GetComponent<Selectable>();
        }

        /// <summary>
        /// Back does nothing, so the back action cannot leave this screen.
        /// </summary>
        public override void Back() { }

        public override void TransitionIn()
        {
            base.TransitionIn();

            // Both run before Update needs their results: InquireGangName enables name entry and
            // loads m_existingNames, and GenerateCharacters builds the candidates that
            // PopulateCharacters shows later.
            InquireGangName();
            GenerateCharacters();

            m_storyline2.text = m_storyLine2;
            m_finalPrompt.text = m_storyLine3;

            // Clearing the flag makes the caption pulse again and lets OnAdjectiveChosen accept a
            // new choice.
            m_adjectiveChosen = false;
        }

        private void Update()
        {
            // The prompt is rebuilt from scratch each frame from the field's current text.
            m_gangName = m_nameInput.text;
            m_namePrompt.text = m_namePromptPreText;
            m_namePrompt.text += m_gangName;
            // PingPong with length 1 climbs 0 to 1 and back every two seconds, and the caret shows
            // while the value is above 0.5. At 0.7 s it is visible; at 1.8 s (value 0.2) it is
            // hidden, giving one second on and one off.
            bool underscorePing = m_enteringName && Mathf.PingPong(Time.time, 1f) > 0.5f;
            m_namePrompt.text += !underscorePing ? m_namePromptPostTextClear : m_namePromptPostText;

            // Enter confirms the gang name: too short or taken by a save shows a warning,
            // otherwise the founder is asked for next.
            if (m_enteringName && Input.GetKeyDown(KeyCode.Return))
            {
                // m_existingNames is loaded by the same InquireGangName call that sets
                // m_enteringName, so it is filled before this check can run.
                if (m_gangName.Length < m_minCharacterName)
                {
                    ShowWarning(m_nameTooShortTip);
                }
                else if (m_existingNames.Contains(m_gangName))
                {
                    ShowWarning(m_gangName + m_nameExistsTip);
                }
                else
                {
                    // Clearing the flag first stops Enter being handled again and leaves the caret
                    // in its hidden form.
                    m_enteringName = false;
                    InquireFirstMember();
                }
            }

            if (m_adjectiveChosen)
            {
                m_adjective.captionText.color = m_adjectiveOnColor;
            }
            else
            {
                // Until a trait is chosen, the caption color swings between the on and off colors
                // on the same two-second PingPong, eased through Smooth.Lerp.
                m_adjective.captionText.color = Color.Lerp(m_adjectiveOnColor, m_adjectiveOffColor, Smooth.Lerp(0f, 1f, Mathf.PingPong(Time.time, 1f)));
            }
        }

        private void InquireGangName()
        {
            m_nameInput.Select();
            m_enteringName = true;

            m_existingNames = SaveSystem.GetSaves();

            ShowTip(m_namePromptTip);
        }
        private void ShowTip(string text)
        {
            m_tip.text = text;
            // The tip starts invisible and fades in over 3 seconds only after m_tipDelay, so a new
            // tip appears 5 s after the call and is fully visible at 8 s.
            m_tip.canvasRenderer.SetAlpha(0f);
            m_tipTimer = Frontend.Time.SetTimer(m_tipDelay, () => m_tip.CrossFadeAlpha(1f, 3f, true));
        }
        private void ShowWarning(string text)
        {
            m_tip.text = text;
            m_tip.canvasRenderer.SetAlpha(0f);
            // Warnings skip the delay and fade in within 0.3 seconds.
            m_tip.CrossFadeAlpha(1f, 0.3f, true);
        }

        private void InquireFirstMember()
        {
            // Reveals the founder title and list, then fills the list with the candidates made in
            // TransitionIn.
            m_initialCharTitle.gameObject.SetActive(true);
            Frontend.FadeInGraphic(m_initialCharTitle);
            ShowTip(m_founderCreationTip);
            m_availableCharacters.gameObject.SetActive(true);
            PopulateCharacters();
        }
        public void OnNameEdited()
        {
            // Only the text changes, not the alpha, so a tip still waiting out its delay stays
            // invisible.
            m_tip.text = m_nameConfirmTip;
            Frontend.Instance.Music.PlayHover();
        }

        private void GenerateCharacters()
        {
            m_characterSaves = new List<CharacterSave>();
            // Two candidates are made for each gender value from Male through Female, with version
            // 0 or 1 selecting the outlaw appearance, so the list is ordered by gender, then
            // version.
            for (Character.Gender gender = Character.Gender.Male; gender <= Character.Gender.Female; gender++)
            {
                for (int version = 0; version < 2; version++)
                {
                    var characterSave = new CharacterSave();
                    characterSave.m_name = Game.NameGenerator.Generate(gender);
                    characterSave.m_appearance = Game.AppearanceGenerator.GenerateOutlaw(gender, version);
                    // Every candidate gets the same cost, XP and base stats of 15; only name, look
                    // and perks differ. The adjective later adds 10 to one stat.
                    characterSave.m_cost = 1000;
                    characterSave.m_gender = gender;
                    characterSave.m_xp = 30;
                    characterSave.m_health = 15;
                    characterSave.m_accuracy = 15;
                    characterSave.m_dexterity = 15;
                    characterSave.m_evasion = 15;
                    characterSave.m_perks = Game.GeneratePerks();
                    m_characterSaves.Add(characterSave);
                }
            }
        }
        private void PopulateCharacters()
        {
            m_availableCharacters.Clear();
            for (int i = 0; i < m_characterSaves.Count; i++)
            {
                var character = m_characterSaves[i];
                var charDesc = new ListViewIconsItemDescription();
                // Value stores the position in m_characterSaves, so a selection maps back to its
                // candidate by index.
                charDesc.Value = i;
                charDesc.Name = character.m_name.GetFullName();
                m_availableCharacters.Add(charDesc);
            }
            // Components are paired with saves by position, so component i animates candidate i;
            // components without a FrontendCharacterAnimator are skipped.
            for (int i = 0; i < m_availableCharacters.Components.Count; i++)
            {
                var animator = m_availableCharacters.Components[i].GetComponent<FrontendCharacterAnimator>();
                if (animator != null)
                {
                    animator.Init(m_characterSaves[i]);
                }
            }
        }
        public void CharacterSelected()
        {
            var selected = m_availableCharacters.SelectedComponent.gameObject;
            // The chosen item is moved under this screen so it stays visible after the list object
            // is deactivated below. Its image and button sound are turned off so it no longer acts
            // as a list button.
            selected.transform.SetParent(transform);
            selected.GetComponent<ImageAdvanced>().enabled = false;
            selected.GetComponent<ButtonSound>().enabled = false;
            m_availableCharacters.gameObject.SetActive(false);

            var origin = selected.transform.localPosition;
            var destination = new Vector3(-540f, -60f, 0f);
            // The slide takes 0.25 seconds per list position; the first candidate (index 0) has a
            // zero duration, so only the completion runs and puts it at the destination at once.
            float duration = m_availableCharacters.SelectedIndex * 0.25f;
            // Example: the third candidate (index 2) slides for 0.5 s, the update placing it at
            // elapsed / 0.5 of the way, and the completion snaps it exactly onto the destination.
            Frontend.Time.SetTimer(duration, () => selected.transform.localPosition = destination, update: elapsed =>
            {
                selected.transform.localPosition = Smooth.Lerp(
                    origin, destination,
                    elapsed / duration
                );
            });
            m_tip.enabled = false;
            // This must be stored before StartCoroutine, because ShowStory reads it in its first
            // step, which runs synchronously.
            m_selectedIndex = m_availableCharacters.SelectedIndex;

            StartCoroutine(ShowStory());
        }

        private IEnumerator ShowStory()
        {
            m_characterName.text = m_characterNamePreText + "<color=#52BEDAFF>" + m_characterSaves[m_selectedIndex].m_name.GetFullName() + "</color>";
            // Each step sets its text while the element is still hidden, waits one realtime second
            // (unaffected by time scale), then activates and fades it in, so the lines appear
            // about a second apart.
            yield return new WaitForSecondsRealtime(1f);

            m_characterName.gameObject.SetActive(true);
            Frontend.FadeInGraphic(m_characterName);
            m_storyline1.text = m_characterSaves[m_selectedIndex].m_gender == Character.Gender.Male ? m_storyLine1_male : m_storyLine1_female;
            yield return new WaitForSecondsRealtime(1f);

            m_storyline1.gameObject.SetActive(true);
            Frontend.FadeInGraphic(m_storyline1);
            yield return new WaitForSecondsRealtime(1f);

            // Placeholder caption shown until a trait is picked. The dropdown and the last
            // storyline line appear together in this final step.
            m_adjective.captionText.text = "???       ";
            m_adjective.gameObject.SetActive(true);
            Frontend.FadeInGraphic(m_adjective.GetComponent<Image>());
            Frontend.FadeInGraphic(m_adjective.captionText);

            m_storyline2.gameObject.SetActive(true);
            Frontend.FadeInGraphic(m_storyline2);
        }

        private bool m_adjectiveChosen;
        public void OnAdjectiveChosen()
        {
            // Only the first choice counts; later events are ignored until TransitionIn clears the
            // flag.
            if (!m_adjectiveChosen)
            {
                m_adjectiveChosen = true;
                StartCoroutine(ShowFinalPrompt());
                // Disabling the dropdown and moving focus away keep the choice from changing while
                // the final prompt plays.
                m_adjective.interactable = false;
                DeselectUI();
            }
        }

        IEnumerator ShowFinalPrompt()
        {
            m_finalPrompt.gameObject.SetActive(true);
            Frontend.FadeInGraphic(m_finalPrompt);
            m_tip.enabled = false;
            // Realtime pause so the final line can fade in before the level loads.
            yield return new WaitForSecondsRealtime(1.25f);

            LoadTutorial();
        }

        private void DeselectUI()
        {
            m_deselect.Select();
        }

        private void LoadTutorial()
        {
            // NewSave comes first, and every following write goes into the fresh Game.Save.
            Game.NewSave();

            // Set save data
            Game.Save.m_gang = m_gangName;
            int attrBuff = 10;
            // The dropdown index picks the buffed stat: 0 health, 1 accuracy, 2 dexterity, 3
            // evasion. For example, value 2 raises dexterity from 15 to 25; any other value adds
            // nothing.
            switch(m_adjective.value)
            {
                case 0: m_characterSaves[m_selectedIndex].m_health += attrBuff; break;
                case 1: m_characterSaves[m_selectedIndex].m_accuracy += attrBuff; break;
                case 2: m_characterSaves[m_selectedIndex].m_dexterity += attrBuff; break;
                case 3: m_characterSaves[m_selectedIndex].m_evasion += attrBuff; break;
            }
            m_characterSaves[m_selectedIndex].m_tag = "Founder";
            // The candidate itself is added to the save, so the buff and the tag are part of the
            // stored founder.
            Game.Save.m_characters.Add(m_characterSaves[m_selectedIndex]);

            Game.Save.m_bounty = 0;
            Game.Save.m_difficulty = PendingDifficulty;
            Game.Save.m_permadeath = Permadeath;

            Game.GenerateProspects();

            var mission = new MissionSave();
            mission.m_name = "Flashback";
            Game.Save.m_missions.Add(mission);

            // The manifest names the mission just added to the save and carries a single agent,
            // the founder, and is assigned to Frontend before LoadLevel is called.
            var manifest = new Manifest();
            manifest.m_town = "Rattle Crossing";
            manifest.m_mission = "Flashback";
            manifest.m_numAgents = 1;

            var agent = new Manifest.Agent();
            agent.m_id = m_characterSaves[m_selectedIndex].m_id;
            // Weapon 0 is the index OutfittingPanel uses for revolvers in its weapon tables.
            agent.m_weapon = 0;

            manifest.m_agents.Add(agent);
            Frontend.Manifest = manifest;

            Frontend.Instance.LoadLevel();
        }
    }
}
