/*
 * Drives the front end's audio. Start applies the settings' volumes, jumps to the normal snapshot
 * and starts the looping music, but only prepares the campfire loop until EnableCampFire starts
 * it. Awake must run before any cue plays, since it fills the pool of three sources that Play
 * draws from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Boomtown
{
    /// <summary>
    /// Front-end music, the gang camp's campfire and the menus' interface cues. Cues play through
    /// a small pool of audio sources so overlapping cues do not cut each other off.
    /// </summary>
    public class FrontendMusicController : MonoBehaviour
    {
        [SerializeField] private AudioMixer m_masterMixer = default;
        public AudioMixer MasterMixer { get { return m_masterMixer; } }

        [SerializeField] private AudioMixerSnapshot m_normal = default;
        [SerializeField] private AudioMixerSnapshot m_muffled = default;
        [SerializeField] private float m_muffleTime = 0.5f;

        [SerializeField] private AudioSource m_musicAudio = default;
        [SerializeField] private AudioSource m_campFireAudio = default;
        [SerializeField] private AudioSource m_sfxAudio = default;

        [SerializeField] private AudioClip m_music = default;
        [SerializeField] private AudioClip m_campFire = default;
        [SerializeField] private AudioClip m_recruit = default;
        [SerializeField] private AudioClip m_hover = default;
        [SerializeField] private AudioClip m_click = default;
        [SerializeField] private AudioClip m_error = default;
        [SerializeField] private AudioClip m_zoomIn = default;
        [SerializeField] private AudioClip m_zoomOut = default;
        [SerializeField] private AudioClip m_revolverSlot = default;
        [SerializeField] private AudioClip m_rifleSlot = default;
        [SerializeField] private AudioClip m_shotgunSlot = default;
        [SerializeField] private AudioClip m_unslot = default;

        /// <summary>
        /// Filled in Awake with three copies of m_sfxAudio; each cue takes its source from Next.
        /// </summary>
        private CircularIterator<AudioSource> m_audioIterator;

        void Awake()
        {
            List<AudioSource> audioSources = new List<AudioSource>();
            for (int i = 0; i < 3; i++)
            {
                // Each copy is a new object under this transform, cloned with the template's
                // source settings.
                audioSources.Add(Instantiate(m_sfxAudio, transform));
            }
            m_audioIterator = new CircularIterator<AudioSource>(audioSources);
            // The template only serves as a prototype.
            m_sfxAudio.enabled = false;
        }

        void Start()
        {
            UpdateVolume();
            // A transition time of 0 switches to the normal mix at once, whatever snapshot the
            // mixer held before.
            m_normal.TransitionTo(0f);

            m_musicAudio.clip = m_music;
            m_musicAudio.loop = true;
            m_musicAudio.Play();

            m_campFireAudio.clip = m_campFire;
            // The campfire loop is only assigned here; it stays silent until EnableCampFire(true)
            // is called.
            m_campFireAudio.loop = true;
        }

        /// <summary>
        /// Applies the volumes of the settings to the mixer.
        /// </summary>
        public void UpdateVolume()
        {
            Mixer.SetMusicVolume(Game.Settings.m_musicVolume);
            Mixer.SetGameVolume(Game.Settings.m_gameVolume);
        }

        /// <summary>
        /// Blends to the muffled or normal snapshot over m_muffleTime seconds, which is 0.5 unless
        /// set otherwise.
        /// </summary>
        public void Muffle(bool value)
        {
            (value ? m_muffled : m_normal).TransitionTo(m_muffleTime);
        }

        public void EnableCampFire(bool value)
        {
            if (value)
            {
                // Every start resets the campfire to full volume, undoing an earlier
                // SetCampfireRatio.
                m_campFireAudio.volume = 1f;
                m_campFireAudio.Play();
            }
            else
            {
                m_campFireAudio.Stop();
            }
        }

        /// <summary>
        /// 1 is full campfire volume (the members' side of the camp), 0 is silent (the prospects').
        /// </summary>
        public void SetCampfireRatio(float ratio)
        {
            // Out-of-range ratios are clamped, so 1.4 plays at 1 and -0.2 plays at 0.
            m_campFireAudio.volume = Mathf.Clamp01(ratio);
        }

        private void Play(AudioClip clip)
        {
            // A cue with no clip assigned returns before taking a source from the pool.
            if (clip == null)
                return;

            var audio = m_audioIterator.Next();
            // Play restarts the source with the new clip, ending any cue it was still playing.
            audio.clip = clip;
            audio.Play();
        }

        public void PlayRecruit() { Play(m_recruit); }
        public void PlayHover() { Play(m_hover); }
        public void PlayClick() { Play(m_click); }
        public void PlayError() { Play(m_error); }
        public void PlayZoomIn() { Play(m_zoomIn); }
        public void PlayZoomOut() { Play(m_zoomOut); }
        public void PlayRevolverSlot() { Play(m_revolverSlot); }
        public void PlayRifleSlot() { Play(m_rifleSlot); }
        public void PlayShotgunSlot() { Play(m_shotgunSlot); }
        public void PlayUnslot() { Play(m_unslot); }
    }
}
