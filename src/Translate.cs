/*
 * Moves a RectTransform at a constant velocity per second of unscaled time. Movement starts once
 * Play is called, or from Awake when m_playOnAwake is set. This class has no way to stop it.
 */
using UnityEngine;

namespace Boomtown
{
    public class Translate : MonoBehaviour
    {
        [SerializeField]
        RectTransform m_target;
        [SerializeField]
        Vector3 m_velocity;
        [SerializeField]
        bool m_playOnAwake;

        public bool IsPlaying { get; private set; }

        void Awake()
        {
            if (m_target == null)
            {
                // If no target is assigned, this object's own transform is used, or null if it is
                // not a RectTransform.
                m_target = (transform as RectTransform);
            }

            if (m_playOnAwake)
            {
                Play();
            }
        }

        public void Play()
        {
            IsPlaying = true;
        }

        void Update()
        {
            if (IsPlaying)
            {
                // Translate without a Space argument moves along the target's own local axes.
                m_target.Translate(m_velocity * Time.unscaledDeltaTime);
            }
        }
    }
}
