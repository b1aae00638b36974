/*
 * Shows a scaled, tinted sprite ring with short unscaled-time fades. Set starts a fade-in from
 * alpha 0 to the colour's own alpha. FadeOut fades from the current alpha to zero and then
 * disables the renderer, and Update advances whichever fade is active. Timer instead pulses alpha
 * between two bounds through the game timer. m_fadeStartAlpha serves as the fade-in's target and
 * as the fade-out's starting point.
 */
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class RangeFinder : MonoBehaviour
    {
        SpriteRenderer m_renderer;
        uint m_timer;

        Color m_color;

        float m_fadeInTimer;
        const float m_fadeInTime = 0.15f;

        float m_fadeOutTimer;
        const float m_fadeOutTime = 0.15f;

        float m_fadeStartAlpha = 1.0f;

        private void Awake()
        {
            m_renderer = GetComponent<SpriteRenderer>();
            m_renderer.enabled = false;
        }

        public void Set(float size, Color color)
        {
            transform.localScale = new Vector3(size, size, 1.0f);
            m_color = color;
            m_fadeStartAlpha = color.a;
            color.a = 0.0f;

            m_renderer.color = color;
            m_fadeInTimer = m_fadeInTime;
            // A fade-out still running from before would hide the ring once the fade-in ends.
            m_fadeOutTimer = 0.0f;
            m_renderer.enabled = true;
        }

        public void Timer(float size, Color color, float minAlpha, float maxAlpha, float duration, float rampUp)
        {
            Game.Time.CancelTimer(m_timer);
            transform.localScale = new Vector3(size, size, 1.0f);
            color.a = minAlpha;

            // Example: duration 1 and rampUp 0.4 leave 0.6 s for the linear fall back to minAlpha.
            float rampDown = duration - rampUp;            

            m_renderer.enabled = true;
            // Nothing here disables the renderer when the pulse ends; hiding it is left to FadeOut
            // or Disable.
            m_timer = Game.Time.SetTimer(duration, null, (float elapsed) =>
            {
                if (elapsed <= rampUp)
                {
                    color.a = Smooth.Lerp(minAlpha, maxAlpha, elapsed / rampUp);
                }
                else
                {
                    color.a = Mathf.Lerp(maxAlpha, minAlpha, (elapsed - rampUp) / rampDown);
                }

                m_renderer.color = color;
            });
        }

        public void FadeOut()
        {
            m_fadeOutTimer = m_fadeOutTime;
            m_fadeInTimer = 0.0f;
            // Starting from the renderer's current alpha lets a fade-out that begins partway
            // through a fade-in continue from the alpha already shown.
            m_fadeStartAlpha = m_renderer.color.a;
        }

        public void Disable()
        {
            m_renderer.enabled = false;
        }

        private void Update()
        {
            if (m_renderer.enabled)
            {
                // A fade-out ends a running fade-in (FadeOut clears its timer), and Set ends a
                // running fade-out.
                if (m_fadeInTimer > 0f)
                {
                    m_fadeInTimer -= Time.unscaledDeltaTime;
                    Color color = m_color;
                    // Example: target 0.6 with 0.075 s left of 0.15 gives (1 - 0.5) × 0.6 = 0.3;
                    // clamping keeps the final overshooting frame at the full target.
                    color.a = Mathf.Clamp01(1f - (m_fadeInTimer / m_fadeInTime)) * m_fadeStartAlpha;
                    m_renderer.color = color;
                }
                else if (m_fadeOutTimer > 0f)
                {
                    m_fadeOutTimer -= Time.unscaledDeltaTime;
                    Color color = m_color;
                    color.a = Mathf.Clamp01(m_fadeOutTimer / m_fadeOutTime * m_fadeStartAlpha);
                    m_renderer.color = color;

                    // The renderer turns off on the frame the timer crosses zero, after that
                    // frame's alpha has already been clamped to 0.
                    if (m_fadeOutTimer <= 0f)
                    {
                        m_renderer.enabled = false;
                    }
                }
            }
        }
    }
}
