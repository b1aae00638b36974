/*
 * Wanted banner for one character: it starts at zero width and transparent, grows and fades in
 * over TRANSITION_IN, holds for DURATION, then shrinks and fades out over TRANSITION_OUT. Enter,
 * Stay and Exit chain through timer callbacks, each starting the next.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Boomtown
{
    public class WantedWidget : MonoBehaviour
    {
        static readonly Vector2 DEFAULT_SIZE = new Vector2(176f, 200f);

        [SerializeField] Image m_portrait;
        [SerializeField] TMP_Text m_name;

        CanvasGroup m_canvasGroup;
        RectTransform m_rectTransform;

        const float TRANSITION_IN = 0.375f;
        const float DURATION = 7f;
        const float TRANSITION_OUT = 0.75f;

        void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_rectTransform.sizeDelta = new Vector2(0f, DEFAULT_SIZE.y);
            m_canvasGroup = GetComponent<CanvasGroup>();
            m_canvasGroup.alpha = 0f;
        }

        public void Init(Character wanted)
        {
            m_name.text = wanted.m_name.GetFullName();
            m_portrait.sprite = wanted.m_appearance.m_headSprites[1];
        }

        public void Play() {
            Enter();
        }

        void Enter()
        {
            Game.Time.SetTimer(TRANSITION_IN, () => Stay(), (elapsed) => TransitionUpdate(elapsed / TRANSITION_IN));
        }

        void Stay()
        {   
            TransitionUpdate(1f);
            Game.Time.SetTimer(DURATION, () => Exit(), null);
        }

        void Exit()
        {
            // At the end the widget is deactivated, not destroyed.
            Game.Time.SetTimer(TRANSITION_OUT, () => this.gameObject.SetActive(false), (elapsed) => TransitionUpdate(1f - elapsed / TRANSITION_OUT));
        }

        /// <summary>
        /// Width and alpha scale together with progress from 0 to 1, while height stays at 200. At
        /// progress 0.5 the widget is 88 wide and half transparent.
        /// </summary>
        void TransitionUpdate(float progress)
        {
            m_rectTransform.sizeDelta = new Vector2(progress * DEFAULT_SIZE.x, DEFAULT_SIZE.y);
            m_canvasGroup.alpha = progress;
        }
    }
}
