/*
 * Plays the game's music by layering an ambient loop, a combat loop and several stinger sources,
 * and switching AudioMixer snapshots to move between ambient, combat, stinger-only and paused
 * mixes. Start applies the saved volumes, picks the ambience and defeat clips and builds the
 * stinger sources. EnterCombat and ExitCombat share a lock flag, so a new change is ignored until
 * a realtime coroutine clears the flag after the transition time. Pause and Unpause switch
 * snapshots instantly, and Unpause restores the mix that matches InCombat.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Boomtown {
    public class GameMusicController : MonoBehaviour {
        [SerializeField] private AudioMixer m_masterMixer = default;
        public AudioMixer MasterMixer { get { return m_masterMixer; } }

        [SerializeField] private AudioSource m_stingerAudio = default;
        [SerializeField] private AudioSource m_ambientAudio = default;
        [SerializeField] private AudioSource m_combatAudio = default;

        [SerializeField] private AudioMixerSnapshot m_ambient = default;
        [SerializeField] private AudioMixerSnapshot m_combat = default;
        [SerializeField] private AudioMixerSnapshot m_stingerOnly = default;
        [SerializeField] public AudioMixerSnapshot m_paused = default;

        [SerializeField] private AudioClip[] m_alertStingers = default;
        [SerializeField] private AudioClip[] m_dangerStingers = default;
        [SerializeField] private AudioClip[] m_combatStingers = default;
        [SerializeField] private AudioClip m_victoryStinger = default;
        [SerializeField] private AudioClip m_triumphStinger = default;
        [SerializeField] private AudioClip m_objectiveComplete = default;

        [SerializeField] private AudioClip[] m_ambienceSelection = default;
        private AudioClip m_ambienceClip = default;

        [SerializeField] private AudioClip[] m_defeatStingers = default;
        /// <summary>
        /// Chosen once in Start, so every Defeat stinger after that start plays the same clip.
        /// </summary>
        private AudioClip m_defeatStinger = default;

        [SerializeField] private AudioClip m_endStinger = default;

        [SerializeField] private float m_combatTransitionInTime = 0f;
        [SerializeField] private float m_combatTransitionOutTime = 0f;

        /// <summary>
        /// While true, EnterCombat and ExitCombat return at once. Start and the Unlock coroutine
        /// are the only places that clear it.
        /// </summary>
        private bool m_lockedInTransition = false;

        public bool InCombat { get; private set; }

        private CircularIterator<AudioSource> m_stingerAudioIterator = null;

        /// <summary>
        /// Lets SetMusic called before Start keep its clip instead of being replaced by a random
        /// ambience clip.
        /// </summary>
        private bool m_musicSet = false;

        void Start() {
            Mixer.SetMusicVolume(Game.Settings.m_musicVolume);
            Mixer.SetGameVolume(Game.Settings.m_gameVolume);

            m_defeatStinger = AudioHelper.Random(m_defeatStingers);

            if(!m_musicSet) {
                m_ambienceClip = AudioHelper.Random(m_ambienceSelection);
                m_ambientAudio.clip = m_ambienceClip;
                m_ambientAudio.Play();
            }

            m_lockedInTransition = false;
            // Duration 0 puts the mixer straight into the ambient mix.
            m_ambient.TransitionTo(0f);

            var list = new System.Collections.Generic.List<AudioSource>();
            for(int i = 0; i < 3; ++i) {
                list.Add(Instantiate(m_stingerAudio, m_stingerAudio.transform));
            }

            m_stingerAudioIterator = new CircularIterator<AudioSource>(list);
            m_stingerAudio.enabled = false;
        }
        
        public void SetMusic(AudioClip clip) {
            m_ambientAudio.clip = clip;
            m_ambientAudio.Play();
            m_musicSet = true;
        }

        /// <summary>
        /// With a transition time of 2, the combat stinger plays now, the snapshot fades over 2
        /// seconds, the combat loop starts after 2 real seconds, and ExitCombat is ignored until
        /// then.
        /// </summary>
        public void EnterCombat() {
            if(m_lockedInTransition) {
                return;
            }

            m_lockedInTransition = true;

            InCombat = true;
            m_combat.TransitionTo(m_combatTransitionInTime);

            PlaySting(Stinger.Combat);

            StartCoroutine(DelayPlayCombat());
            StartCoroutine(Unlock(m_combatTransitionInTime));
        }

        /// <summary>
        /// Only the snapshot changes here, and the combat source keeps playing under the ambient
        /// mix.
        /// </summary>
        public void ExitCombat() {
            if (m_lockedInTransition) {
                return;
            }

            m_lockedInTransition = true;

            InCombat = false;
            m_ambient.TransitionTo(m_combatTransitionOutTime);

            StartCoroutine(Unlock(m_combatTransitionOutTime));
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores Time.timeScale, so the unlock still happens when game
        /// time is scaled or stopped.
        /// </summary>
        private IEnumerator Unlock(float seconds) {
            yield return new WaitForSecondsRealtime(seconds);
            m_lockedInTransition = false;
        }

        private IEnumerator DelayPlayCombat() {
            yield return new WaitForSecondsRealtime(m_combatTransitionInTime);
            m_combatAudio.Play();
        }

        public enum Stinger { Combat, Alert, Danger, Victory, Defeat, Triumph, End, ObjectiveComplete }
        /// <summary>
        /// Each call takes one source from the iterator, so a stinger can start without replacing
        /// the clip on the source used by the call before.
        /// </summary>
        public void PlaySting(Stinger stinger, bool stingerOnly = false, float transitionTime = 0f) {

            var audioSource = m_stingerAudioIterator.Next();

            switch(stinger) {
                case Stinger.Combat:
                    audioSource.clip = AudioHelper.Random(m_combatStingers);
                    break;
                case Stinger.Alert:
                    audioSource.clip = AudioHelper.Random(m_alertStingers);
                    break;
                case Stinger.Danger:
                    audioSource.clip = AudioHelper.Random(m_dangerStingers);
                    break;
                case Stinger.Victory:
                    audioSource.clip = m_victoryStinger;
                    break;
                case Stinger.Defeat:
                    audioSource.clip = m_defeatStinger;
                    break;
                case Stinger.Triumph:
                    audioSource.clip = m_triumphStinger;
                    break;
                case Stinger.End:
                    audioSource.clip = m_endStinger;
                    break;
                case Stinger.ObjectiveComplete:
                    audioSource.clip = m_objectiveComplete;
                    break;
            }

            audioSource.Play();

            if(stingerOnly) {
                // The stinger-only mix also blocks combat changes, and nothing here schedules
                // Unlock for it.
                m_lockedInTransition = true;
                m_stingerOnly.TransitionTo(transitionTime);
            }
        }

        public void Pause() {
            m_paused.TransitionTo(0f);
        }

        public void Unpause() {
            // Uses duration 0 to match Pause, so returning from pause restores the last combat
            // state instantly.
            if(InCombat) {
                m_combat.TransitionTo(0f);
            } else {
                m_ambient.TransitionTo(0f);
            }
        }
    }
}
