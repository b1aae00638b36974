/*
 * Drives the RainMaker effect from its own camera, which Start parents to the player input camera
 * so the rain follows the view. Rain audio drops to 0.15 while tactics mode is on and returns to
 * full volume when it ends.
 */
using UnityEngine;
using DigitalRuby.RainMaker;

namespace Boomtown
{
    [RequireComponent(typeof(RainScript))]
    public class Rain : MonoBehaviour
    {
        private RainScript m_rain;
        [SerializeField] private Camera m_camera;
        private AudioSource[] m_audioSources;

        private void Awake() {
            m_rain = GetComponent<RainScript>();
            m_rain.Camera = m_camera;
            Game.PlayerInput.OnTactics += OnTactics;
        }

        private void Start() {
            m_camera.transform.SetParent(Game.PlayerInput.Camera.transform);
            m_camera.transform.localPosition = Vector3.zero;
        }

        private void OnTactics(bool enabled)
        {
            // Audio sources are gathered on the first tactics change and fetched again whenever
            // none were found.
            if (m_audioSources == null || m_audioSources.Length == 0) {
                m_audioSources = GetComponentsInChildren<AudioSource>();
            }

            var volume = !enabled ? 1f : 0.15f;
            foreach (var source in m_audioSources) {
                source.volume = volume;
            }
        }
    }
}
