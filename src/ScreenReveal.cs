/*
 * Shows and hides a UI panel over m_seconds of unscaled time by fading its CanvasGroup alpha while
 * scaling it along the chosen axis. Awake hides the panel and blocks input unless it starts
 * revealed. Reveal and Hide each start a coroutine that sets the input flags first and then steps
 * alpha and scale once per frame.
 */
using System.Collections;
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ScreenReveal : MonoBehaviour
    {
        RectTransform m_rectTransform;
        CanvasGroup m_canvasGroup;

        [SerializeField] RevealAxis m_revealAxis;
        [SerializeField] bool m_startsRevealed = false;

        [SerializeField] float m_seconds = 1f;

        private void Awake()
        {
            // Requires a RectTransform on this object, because both routines write its scale.
            m_rectTransform = GetComponent<RectTransform>();
            m_canvasGroup = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();

            if (!m_startsRevealed)
            {
                m_canvasGroup.alpha = 0f;
                m_canvasGroup.blocksRaycasts = false;
                m_canvasGroup.interactable = false;
            }
        }

        public void Reveal()
        {
            StartCoroutine(RevealRoutine());
        }

        public IEnumerator RevealRoutine()
        {
            // Input is enabled at once, before the panel is visible, so the panel can be clicked
            // while it fades in.
            m_canvasGroup.interactable = true;
            m_canvasGroup.blocksRaycasts = true;

            float seconds = 0f;

            while (seconds < m_seconds)
            {
                seconds += Time.unscaledDeltaTime;

                // Example: with m_seconds 1, alpha is 0.5 and scale 1.25 halfway through. The last
                // step's progress can pass 1, but Mathf.Lerp clamps, so the panel ends at alpha 1
                // and scale 1. With m_seconds 0 the loop is skipped and only the input flags
                // change.
                float progress = seconds / m_seconds;
                m_canvasGroup.alpha = Mathf.Lerp(0f, 1f, progress);

                float scale = Mathf.Lerp(1.5f, 1f, progress);
                m_rectTransform.localScale = GetScale3D(scale);

                yield return new WaitForEndOfFrame();
            }
        }

        public void Hide()
        {
            StartCoroutine(HideRoutine());
        }

        public IEnumerator HideRoutine()
        {
            m_canvasGroup.interactable = false;
            m_canvasGroup.blocksRaycasts = false;

            float seconds = 0f;

            while (seconds < m_seconds)
            {
                seconds += Time.unscaledDeltaTime;

                float progress = seconds / m_seconds;

                m_canvasGroup.alpha = Mathf.Lerp(1f, 0f, progress);

                var scale = Mathf.Lerp(1f, 1.5f, progress);
                m_rectTransform.localScale = GetScale3D(scale);

                yield return new WaitForEndOfFrame();
            }
        }

        Vector3 GetScale3D(float scale)
        {
            Vector3 scale3D = Vector3.one;
            // Axes not selected stay at 1, and a RevealAxis value not listed here leaves the whole
            // scale at one.
            switch (m_revealAxis)
            {
                case RevealAxis.Vertical:
                    scale3D.y = scale;
                    break;
                case RevealAxis.Horizontal:
                    scale3D.x = scale;
                    break;
                case RevealAxis.Both:
                    scale3D.x = scale;
                    scale3D.y = scale;
                    break;
            }
            return scale3D;
        }
    }
}
