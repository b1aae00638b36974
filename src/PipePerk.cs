/*
 * Shows one perk as a clickable button. Init binds the perk, links the perk back to this button,
 * sets the name and loads the icon by name from Resources. Update greys out or strikes through the
 * button each frame based on the perk's state. The click and pointer methods forward to the perk.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Boomtown {
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(CanvasGroup))]
    public class PipePerk : MonoBehaviour {

        private Button m_button;
        private Perk m_perk;

        [SerializeField] private Image m_icon;
        [SerializeField] private TMP_Text m_name;

        private int m_index;
        private CanvasGroup m_canvasGroup;
        
        private void Awake() {
            m_button = GetComponent<Button>();
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Init(Perk perk, int id) {
            m_perk = perk;
            perk.SetPipe(this);
            string name = perk.GetName();
            m_name.text = name;
            m_index = id;
            
            try {
                // The icon path is the talent icon folder plus the perk's name, so the sprite
                // asset must share that name.
                m_icon.sprite = Resources.Load<Sprite>(ResourcePath.TALENT_ICONS + name);
            }
            catch {
                Debug.LogError("Failed to load asset at " + ResourcePath.TALENT_ICONS + name);
            }

            gameObject.SetActive(true);
        }

        private void Update() {
            if (m_perk != null && m_perk.m_owner.IsDead) {
                // A dead owner hides the button entirely.
                gameObject.SetActive(false);
                return;
            }

            if (m_perk.IsUsed) {
                m_name.fontStyle = FontStyles.Strikethrough;
                // A used perk is struck through, dimmed to 0.25 and skips the interactability
                // checks below.
                m_canvasGroup.alpha = 0.25f;
                return;
            }
            else {
                m_name.fontStyle = FontStyles.Normal;
                m_canvasGroup.alpha = 1f;
            }

            // Clickable only when no perk is primed and the perk reports itself usable. The owner
            // must also not look dead, unless this is the play-dead perk.
            bool isInteractable = !Game.PerkManager.HasPrimedPerk && (m_perk is Perk_PlayDead || m_perk.m_owner.IsApparentlyDead == false) && m_perk.IsUsable;
            m_button.interactable = isInteractable;
            m_icon.color = isInteractable ? Color.white : Color.gray;
            m_name.color = isInteractable ? Color.white : new Color(0.7f, 0.7f, 0.7f, 0.7f);
        }

        public void UpdateName(string name) {
            m_name.text = name;
        }

        public void Click() {
            m_perk.Activate();
        }

        public void PointerEnter() {
            if (!m_perk.IsUsed) {
                m_perk.ShowEffect();
            }
        }

        public void PointerExit() {
            // The hover effect stays while this perk is primed or its owner is using it, so
            // leaving the button does not hide an effect in use.
            if (Game.PerkManager.HasPrimedPerk && Game.PerkManager.PrimedPerk == m_perk) {
                return;
            }

            if (m_perk.m_owner.IsUsingPerk && m_perk.m_owner.CurrentPerk == m_perk) {
                return;
            }

            m_perk.HideEffect();
        }
    }
} // Boomtown namespace
