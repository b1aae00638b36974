/*
 * Fades an objective result banner in, holds it and fades it out, all in unscaled time. The three
 * public entry points differ only in where the body text comes from, and only completion also
 * plays a music sting. Calls are not queued: a second call during a banner overwrites both texts
 * and restarts the fades, while the earlier routine's fade-out still fires on its own schedule.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
    public class ObjectiveBanner : MonoBehaviour {

        [SerializeField] private Text m_title;
        [SerializeField] private Text m_body;

        private bool m_enabled;

        private const float FADE_IN_TIME = 0.75f;
        private const float DISPLAY_TIME = 3f;
        private const float FADE_OUT_TIME = 1f;

        private const string OBJECTIVE_COMPLETE = "OBJECTIVE COMPLETE";
        private const string OBJECTIVE_FAILED = "OBJECTIVE FAILED";

        private void Awake() {
            Game.UI.ObjectiveBanner = this;

            // The title keeps this one color for completed and failed banners alike.
            m_title.canvasRenderer.SetColor(SpriteRef.CompletedUITextColor);
            m_title.canvasRenderer.SetAlpha(0f);
            m_body.canvasRenderer.SetAlpha(0f);
        }

        public void PlayCompletionBanner(Objective objective) {
            StartCoroutine(PlayBannerRoutine(OBJECTIVE_COMPLETE, objective.CompletionText));
            Game.Music.PlaySting(GameMusicController.Stinger.ObjectiveComplete);
        }

        public void PlayFailureBanner(Objective objective) {
            StartCoroutine(PlayBannerRoutine(OBJECTIVE_FAILED, objective.FailureText));
        }

        public void PlayFailureBanner(FailCondition condition) {
            StartCoroutine(PlayBannerRoutine(OBJECTIVE_FAILED, condition.FailureText));
        }

        private IEnumerator PlayBannerRoutine(string title, string body) {

            m_title.text = title;
            m_body.text = body;

            m_title.CrossFadeAlpha(1f, FADE_IN_TIME, true);
            m_body.CrossFadeAlpha(1f, FADE_IN_TIME, true);

            // Waits for the fade-in plus the hold, 0.75 + 3 = 3.75 seconds, before the 1 second
            // fade-out starts.
            yield return new WaitForSecondsRealtime(FADE_IN_TIME + DISPLAY_TIME);

            m_title.CrossFadeAlpha(0f, FADE_OUT_TIME, true);
            m_body.CrossFadeAlpha(0f, FADE_OUT_TIME, true);
        }
    }
} // Boomtown namespace
