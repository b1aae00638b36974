/*
 * Plays a clip picked by AudioHelper.Random from the serialized set at a random pitch within
 * m_pitchVariation of 1, such as 0.8..1.2 for the default 0.2; Awake fixes the bounds.
 */
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundEffect : MonoBehaviour 
    {
        AudioSource m_audio;
        [SerializeField] AudioClip[] m_clips;

        float m_minPitch;
        float m_maxPitch;
        [SerializeField] float m_pitchVariation = 0.2f;

        void Awake()
        {
            m_audio = GetComponent<AudioSource>();
            m_minPitch = 1.0f - m_pitchVariation;
            m_maxPitch = 1.0f + m_pitchVariation;
        }

        public void Play()
        {
            m_audio.clip = AudioHelper.Random(m_clips);
            m_audio.pitch = Random.Range(m_minPitch, m_maxPitch);
            m_audio.Play();
        }
    }
}
