/*
 * Draws a line forward from this object up to a set length and, each frame while shown, shortens
 * it to the first obstacle or door it hits.
 */
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(LineRenderer))]
    public class LineFinder : MonoBehaviour
    {
        LineRenderer m_renderer;
        uint m_timer;

        float m_maxSize;

        private void Awake()
        {
            m_renderer = GetComponent<LineRenderer>();
            m_renderer.enabled = false;
        }

        public void Set(float size, Gradient gradient)
        {
            m_maxSize = size;
            // Point 1 is written as a local forward offset, so the line follows the ray only when
            // the renderer is not in world space.
            m_renderer.SetPosition(1, Vector3.forward * size);
            m_renderer.colorGradient = gradient;
            m_renderer.enabled = true;
        }

        public void Disable()
        {
            m_renderer.enabled = false;
        }

        private void Update()
        {
            if (m_renderer.enabled)
            {
                // Shifting 1 by each layer index and OR-ing the results builds a mask, so the ray
                // ignores every other layer.
                if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, m_maxSize, (1 << Game.ObstacleLayer) | (1 << Game.DoorLayer)))
                {
                    m_renderer.SetPosition(1, Vector3.forward * hit.distance);                    
                }
                else
                {
                    m_renderer.SetPosition(1, Vector3.forward * m_maxSize);
                }
            }
        }
    }
}
