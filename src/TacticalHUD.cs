/*
 * Handles the screen effects of tactics mode. Each frame Update pushes a fog color to the
 * desaturate effect. Once SetCustomFogColor has been called, that color is a custom one; otherwise
 * it is the tactical or normal color, depending on whether input is in tactics mode. Entering or
 * leaving tactics toggles the vignette and plays the matching sound. The pre-game text hides when
 * the game begins or when the mission uses a manual start time.
 */
using TMPro;
using UnityEngine;

namespace Boomtown {
    public class TacticalHUD : MonoBehaviour {

        [SerializeField] private TMP_Text m_preGameText;

        [SerializeField] private Desaturate m_fogEffect;
        [SerializeField] private Color m_normalFogColor;
        [SerializeField] private Color m_tacticalFogColor;

        [SerializeField] private CameraFilterPack_TV_Vignetting m_vignette;

        [SerializeField] private AudioSource m_sfxAudio;
        [SerializeField] private AudioClip m_enterTacticsSound;
        [SerializeField] private AudioClip m_exitTacticsSound;

        private bool m_enabled;
        private bool m_customFogColorSet;
        private Color m_customFogColor;

        private void Awake() {
            Game.UI.TacticalHUD = this;
        }

        // Use this for initialization
        private void Start() {
            if (Game.Instance.MissionModule != null && Game.Instance.MissionModule.ManualStartTime) {
                m_preGameText.enabled = false;
            }

            if (m_fogEffect == null) {
                // Effects not assigned in the inspector are looked up in the scene; Update needs
                // m_fogEffect to be set.
                m_fogEffect = FindObjectOfType<Desaturate>();
        }

            if (m_vignette == null) {
                m_vignette = FindObjectOfType<CameraFilterPack_TV_Vignetting>();
            }
        }

        // Update is called once per frame
        private void Update() {
            m_fogEffect.SetColor(GetFogColor());
        }

        public void SetCustomFogColor(Color desiredColor, float fadeTime = 0f) {
            // Nothing in this class clears the flag, so once set the custom color overrides the
            // tactics colors. From this call until the timer first reports, the earlier custom
            // color is shown.
            m_customFogColorSet = true;

            if (fadeTime > 0f) {
                Game.Time.SetTimer(fadeTime, null, (float elapsed) => {
                    // The fade always starts from the normal fog color, not the one on screen,
                    // e.g. fadeTime 2 at elapsed 1 gives the halfway mix.
                    m_customFogColor = Color.Lerp(m_normalFogColor, desiredColor, elapsed / fadeTime);
                });
            }
            else {
                m_customFogColor = desiredColor;
            }
        }

        private Color GetFogColor() {
            if (m_customFogColorSet) {
                return m_customFogColor;
            }
            else {
                return Game.PlayerInput.IsInTacticsMode() ? m_tacticalFogColor : m_normalFogColor;
            }
        }

        public void OnGameBegin() {
            m_preGameText.enabled = false;
        }

        public void OnEnterTactics() {
            m_vignette.enabled = true;
            m_sfxAudio.clip = m_enterTacticsSound;
            m_sfxAudio.Play();
        }

        public void OnExitTactics() {
            m_vignette.enabled = false;
            m_sfxAudio.clip = m_exitTacticsSound;
            m_sfxAudio.Play();
        }

        public void ToggleTactics() {
            Game.PlayerInput.ToggleTactics();
        }
    }
} // Boomtown namespace
