/*
 * Plays interface and game clips through a pool of audio sources so short sounds can overlap.
 * Awake clones the serialized source three times as its children and wraps the clones in a
 * circular iterator. Every named Play method forwards its clip to Play, which takes the iterator's
 * next source and starts the clip on it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public class GameSFXController : MonoBehaviour
    {
        [SerializeField] AudioSource m_sfxAudio;
		[SerializeField] AudioClip m_hover;
		[SerializeField] AudioClip m_click;
		[SerializeField] AudioClip m_select;
		[SerializeField] AudioClip m_move;
		[SerializeField] AudioClip m_target;
		[SerializeField] AudioClip m_cancel;
        [SerializeField] AudioClip m_view;
        [SerializeField] AudioClip m_slide;
        [SerializeField] AudioClip m_medal;
        [SerializeField] AudioClip m_newRank;
        [SerializeField] AudioClip m_help;
        [SerializeField] AudioClip m_tick;
        [SerializeField] AudioClip m_nickname;

        CircularIterator<AudioSource> m_audioIterator;

        void Awake()
        {
            List<AudioSource> audioSources = new List<AudioSource>();
            // With three clones, at most three clips sound at once; reusing a source that is still
            // playing cuts its clip off, since AudioSource.Play restarts it with the new clip.
            for (int i = 0; i < 3; i++)
            {
                audioSources.Add(Instantiate(m_sfxAudio, m_sfxAudio.transform));
            }

            m_audioIterator = new CircularIterator<AudioSource>(audioSources);
            // Disabled only after cloning, so the clones copy an enabled AudioSource while the
            // template itself stays silent.
            m_sfxAudio.enabled = false;
        }

		public void Play(AudioClip clip)
		{
            // An unassigned clip field is null and is skipped before the iterator advances, so it
            // does not use up a source.
            if (clip == null)
                return;

            var audio = m_audioIterator.Next();
            audio.clip = clip;
            audio.Play();
		}

		public void PlayHover()
        {
			Play(m_hover);
		}

		public void PlayClick()
		{
            Play(m_click);
        }

        public void PlayMove()
        {
            Play(m_move);
        }

        public void PlayTarget()
        {
            Play(m_target);
        }

        public void PlayView()
        {
            Play(m_view);
        }

        public void PlaySelect()
        {
            Play(m_select);
        }

        public void PlaySlide()
        {
            Play(m_slide);
        }

        public void PlayMedal()
        {
            Play(m_medal);
        }

        public void PlayNewRank()
        {
            Play(m_newRank);
        }

        public void PlayHelp()
        {
            Play(m_help);
        }

        public void PlayTick()
        {
            Play(m_tick);
        }

		public void PlayCancel()
        {
            Play(m_cancel);
        }

        public void PlayNickname()
        {
            Play(m_nickname);
        }
    }
}
