/*
 * Makes a help button pulse between its own colour and a flash colour. It flashes only while the
 * Flashback mission is missing or unfinished, and only when the button's label is not "Controls".
 * Hovering pauses the pulse and shows the highlight colour, and leaving restores the normal colour
 * and resumes it. A click sets the normal colour and disables the component, so Update stops
 * running.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Boomtown
{
    public class HelpButtonFlash : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Color m_flashColor;

        private Button m_button;
        private Color m_originalColor;
        private bool m_pause = false;
        private bool m_active = false;

        private void Awake()
        {
            m_button = GetComponent<Button>();
            m_button.onClick.AddListener(Disable);
        }

        private void Start()
        {
            // Captured as the starting point of the lerp, before any flashing changes the
            // graphic's colour.
            m_originalColor = m_button.targetGraphic.color;
            MissionSave flashback = Game.Save.m_missions.Find((mission) => mission.m_name == "Flashback");
            // A save with no Flashback entry counts as not completed, so the button flashes.
            bool enable = (flashback == null) || !flashback.m_completed;
            Text label = GetComponentInChildren<Text>();
            // A button without a Text child also flashes.
            m_active = enable && ((label == null) || GetComponentInChildren<Text>().text != "Controls");
        }

        private void Update()
        {
            if (!m_pause && m_active)
            {
                // PingPong over 0.5, doubled, gives a 0 to 1 to 0 triangle with a one-second
                // period. Unscaled time keeps it moving when timeScale is zero.
                m_button.targetGraphic.color = Color.Lerp(m_originalColor, m_flashColor, Mathf.PingPong(Time.unscaledTime, 0.5f) * 2);
            }
        }

        public void Disable()
        {
            // This uses the ColorBlock's normal colour, not the colour captured in Start.
            m_button.targetGraphic.color = m_button.colors.normalColor;
            enabled = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!m_active)
            {
                return;
            }
            m_pause = true;
            m_button.targetGraphic.color = m_button.colors.highlightedColor;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!m_active)
            {
                return;
            }
            m_pause = false;
            m_button.targetGraphic.color = m_button.colors.normalColor;
        }
    }
}
