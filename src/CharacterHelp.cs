/*
 * Makes a character image a hover hotspot. While the pointer is over it, the outline thickens to
 * 0.002 in the highlight color, the help screen shows m_text and a tick plays; leaving puts back
 * the 0.001 default outline and the default help text. The image fades in over one second each
 * time the object is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Boomtown
{
    public class CharacterHelp : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler 
    {
        [SerializeField]
        private string m_text;
        [SerializeField]
        private Color m_defaultOutline;
        [SerializeField]
        private Color m_highlightOutline;

        private _2dxFX_Outline m_outline;
        private Image m_image;

        private void Awake()
        {
            m_outline = GetComponent<_2dxFX_Outline>();
            m_outline._OutLineSpread = 0.001f;
            m_outline._ColorX = m_defaultOutline;
            m_outline.enabled = true;

            m_image = GetComponent<Image>();
            // Alpha starts at zero so the OnEnable that follows Awake fades the image in from
            // transparent; ignoreTimeScale is true, so the fade still plays while Time.timeScale
            // is zero.
            m_image.CrossFadeAlpha(0, 0, true);
        }

        private void OnEnable()
        {
            m_image.CrossFadeAlpha(1, 1, true);
        }

        private void OnDisable()
        {
            // Snapping straight back to zero lets the next OnEnable fade in from transparent
            // again.
            m_image.CrossFadeAlpha(0, 0, true);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Relies on Game.UI.HelpScreen, which HelpScreen assigns in its own Awake.
            Game.UI.HelpScreen.ShowCharacterHelp(m_text);
            m_outline._OutLineSpread = 0.002f;
            m_outline._ColorX = m_highlightOutline;
            Game.SFX.PlayTick();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Game.UI.HelpScreen.HideCharacterHelp();
            m_outline._OutLineSpread = 0.001f;
            m_outline._ColorX = m_defaultOutline;
        }
    }
}
