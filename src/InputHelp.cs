/*
 * Highlights a help entry on hover. On enter, the image fades from half to full opacity, one or
 * two labels take the set colour, and a tick sound plays. On exit, the image fades back and the
 * labels return to white. OnEnable resets the image to half opacity each time the object is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Boomtown
{
    public class InputHelp : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private TMP_Text m_text;
        [SerializeField]
        private TMP_Text m_text2;
        [SerializeField]
        private Color m_textColor;

        private Image m_image;

        private void Awake()
        {
            m_image = GetComponent<Image>();
        }

        private void OnEnable()
        {
            // CrossFadeAlpha tweens this same CanvasRenderer alpha, so setting it directly starts
            // every showing at half opacity without a fade.
            m_image.canvasRenderer.SetAlpha(0.5f);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The final true ignores the time scale, so the fade takes 0.15 real seconds.
            m_image.CrossFadeAlpha(1, 0.15f, true);
            m_text.color = m_textColor;

            // The second label is optional. Entries with one text leave this field empty.
            if(m_text2 != null)
            {
                m_text2.color = m_textColor;
            }

            Game.SFX.PlayTick();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_image.CrossFadeAlpha(0.5f, 0.15f, true);
            m_text.color = Color.white;

            if (m_text2 != null)
            {
                m_text2.color = Color.white;
            }
        }
    }
}
