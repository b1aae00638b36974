/*
 * Shows a scaled, tinted sprite that can pulse: Timer starts it transparent, eases alpha up over
 * rampUp seconds, then fades it linearly down over the rest of duration, handing Disable to the
 * game timer with the per-tick update.
 */
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ArcFinder : MonoBehaviour
    {
        SpriteRenderer m_renderer;
        uint m_timer;

        private void Awake()
        {
            m_renderer = GetComponent<SpriteRenderer>();
            m_renderer.enabled = false;
        }

        public void Set(float size, Color color)
        {            
            transform.localScale = new Vector3(size, size, 1.0f);
            m_renderer.color = color;
            m_renderer.enabled = true;
        }

        public void Timer(float size, Color color, float duration, float rampUp = 0.25f)
        {
            // Cancels the earlier pulse so its update stops writing the colour before this one
            // starts.
            Game.Time.CancelTimer(m_timer);
            color.a = 0.0f;
            Set(size, color);

            float rampDown = duration - rampUp;

            m_timer = Game.Time.SetTimer(duration, Disable, (float elapsed) => 
            {
                if (elapsed <= rampUp)
                {
                    color.a = Smooth.Lerp(0f, 1f, elapsed / rampUp);
                }
                else
                {
                    // Example: duration 1 and rampUp 0.25 give rampDown 0.75; at elapsed 0.625,
                    // alpha is 1 - 0.375/0.75 = 0.5.
                    color.a = Mathf.Lerp(1.0f, 0.0f, (elapsed - rampUp) / rampDown);
                }

                m_renderer.color = color;
            });
        }

        public void Disable()
        {
            m_renderer.enabled = false;
        }
    }
}
