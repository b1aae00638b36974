/*
 * Rotates a RectTransform about Z between 0 and m_angle degrees. TransitionIn and TransitionOut
 * only set a target of 1 or 0. Update then moves m_progress toward that target by m_speed per
 * second of unscaled time, and it skips all work once the target is reached.
 */
using UnityEngine;
using Boomtown;

namespace Boomtown
{
    public class RotateRect : MonoBehaviour
    {
        [SerializeField]
        RectTransform m_target;
        [SerializeField]
        float m_speed = 3.0f;
        [SerializeField]
        float m_angle = -216.0f;

        float m_progress = 0.0f;
        float m_destination = 0.0f;

        void Awake()
        {
            if (m_target == null)
            {
                // With no target assigned, this object's own transform is used; the cast gives
                // null if that transform is not a RectTransform.
                m_target = (transform as RectTransform);
            }
        }

        public void TransitionIn()
        {
            m_destination = 1.0f;
        }

        public void TransitionOut()
        {
            m_destination = 0.0f;
        }
        
        void Update()
        {
            if (m_progress != m_destination)
            {
                // With speed 3, a full transition takes 1/3 s; at progress 0.5 and the default
                // angle the rotation is −108 degrees.
                m_progress = Mathf.MoveTowards(m_progress, m_destination, m_speed * Time.unscaledDeltaTime);
                m_target.localRotation = Quaternion.Euler(0.0f, 0.0f, m_progress * m_angle);
            }
        }
    }
}
