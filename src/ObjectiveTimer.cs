/*
 * Shows one objective countdown at a time. Set starts a Game.Time timer and shows the title and
 * clock. Update then polls the remaining time each frame and redraws it. Once the time reaches
 * zero, Update fades both texts out and clears the id so another Set is accepted.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
    public class ObjectiveTimer : MonoBehaviour {

        [SerializeField] private TMP_Text m_title;
        [SerializeField] private TMP_Text m_timer;

        /// <summary>
        /// Zero means no countdown is running, and Set rejects new timers while it is nonzero.
        /// </summary>
        private uint m_timerId;

        private const float FADE_OUT_TIME = 1f;

        private void Awake() {
            Game.UI.ObjectiveTimer = this;

            m_title.canvasRenderer.SetAlpha(0f);
            m_timer.canvasRenderer.SetAlpha(0f);
        }

        private void Update() {
            if (m_timerId > 0) {
                float remaining = Game.Time.GetTimerRemaining(m_timerId);
                if (remaining <= 0f) {
                    FadeOut();
                    m_timerId = 0;
                }
                else {
                    m_timer.text = TimeManager.ConvertTimeToString(remaining);
                    // The clock turns yellow below 10 remaining, e.g. 9.5 shows yellow while 10
                    // stays white.
                    m_timer.color = remaining < 10f ? Color.yellow : Color.white;
                }
            }
        }

        private void FadeOut() {
            m_title.CrossFadeAlpha(0f, FADE_OUT_TIME, true);
            m_timer.CrossFadeAlpha(0f, FADE_OUT_TIME, true);
        }

        public void Set(string title, float duration, Action callback) {
            if (m_timerId > 0) {
                Debug.LogError("Objective Timer set while a previous timer is running.");
                return;
            }

            m_title.text = title;
            m_timerId = Game.Time.SetTimer(duration, callback);
            m_title.canvasRenderer.SetAlpha(1f);
            m_timer.canvasRenderer.SetAlpha(1f);
        }
    }

} // Boomtown namespace
