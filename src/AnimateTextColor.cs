/*
 * Cycles a TextMeshPro text's colour between two serialized colours and back, each leg taking
 * m_period seconds of unscaled time, so it keeps animating while the time scale is zero.
 */
using TMPro;
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(TMP_Text))]
    public class AnimateTextColor : MonoBehaviour
    {
        TMP_Text m_text;
        [SerializeField] Color m_startColor;
        [SerializeField] Color m_endColor;

        [SerializeField][Range(0.1f, 5.0f)] float m_period;
        float m_startTime;
        float m_coefficient;

        private void Awake()
        {
            m_text = GetComponent<TMP_Text>();
            m_text.color = m_startColor;
            m_coefficient = 1.0f / m_period;
        }

        private void Start()
        {
            m_startTime = Time.unscaledTime;
        }

        private void LateUpdate()
        {
            float elapsed = Time.unscaledTime - m_startTime;
            // PingPong rises to m_period and falls back, and the factor from Awake maps that to
            // 0..1; for period 2 at 3 s elapsed, PingPong gives 1 and progress is 0.5.
            float progress = m_coefficient * Mathf.PingPong(elapsed, m_period);

            m_text.color = Color.Lerp(m_startColor, m_endColor, progress);
        }
    }
}
