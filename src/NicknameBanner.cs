/*
 * Shows one nickname announcement at a time and queues the rest in arrival order. Announce either
 * starts the Show coroutine or, while one is running, enqueues the pair. Show sets the text, plays
 * the sound, fades in while scaling from 3x down to 1x, holds, then reverses and calls Next. Next
 * either chains the following queued entry or clears m_active, so the flag stays true across the
 * whole chain.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Boomtown {
    public class NicknameBanner : MonoBehaviour {
        [SerializeField] private RectTransform m_content;
        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private TMP_Text m_title;
        [SerializeField] private TMP_Text m_text;

        [SerializeField] private float m_slideInTime;
        [SerializeField] private float m_bannerDuration;
        [SerializeField] private float m_slideOutTime;

        private bool m_active;
        /// <summary>
        /// Pending announcements, filled only while m_active is true and drained one per finished
        /// banner by Next.
        /// </summary>
        private Queue<KeyValuePair<Character, string>> m_queue = new Queue<KeyValuePair<Character, string>>();

        private void Awake() {
            Game.UI.NicknameBanner = this;
            // The banner starts invisible, and Awake registers this instance on Game.UI.
            m_canvasGroup.alpha = 0f;
        }

        public void Announce(Character player, string nickname) {
            if (!m_active) {
                StartCoroutine(Show(player, nickname));
            }
            else {
                m_queue.Enqueue(new KeyValuePair<Character, string>(player, nickname));
            }
        }

        IEnumerator Show(Character player, string nickname) {
            m_active = true;
            m_title.text = player.m_name.First + " " + player.m_name.Last + "\n<size=-12>earns the nickname</size>";
            m_text.text = nickname;

            // Audio
            Game.SFX.PlayNickname();

            // The timer's elapsed value feeds alpha directly, and Mathf.Lerp clamps its factor, so
            // scale runs from 3 at elapsed 0 to 1 at elapsed 1, e.g. 2 at 0.5.
            yield return Timer.Set(this, m_slideInTime, (elapsed) => {
                m_canvasGroup.alpha = elapsed;
                float scale = Mathf.Lerp(3f, 1f, elapsed);
                m_content.localScale = new Vector3(scale, scale, 1f);
            });

            // The hold uses real time, so the game's time scale does not change it.
            yield return new WaitForSecondsRealtime(m_bannerDuration);

            yield return Timer.Set(this, m_slideOutTime, (elapsed) => {
                m_canvasGroup.alpha = 1f - elapsed;
                float scale = Mathf.Lerp(1f, 3f, elapsed);
                m_content.localScale = new Vector3(scale, scale, 1f);
            });

            Next();
        }

        void Next() {
            // Alpha is forced to 0 so the next banner begins hidden even if the last fade-out
            // value stayed above 0.
            m_canvasGroup.alpha = 0f;
            if (m_queue.Count > 0) {
                KeyValuePair<Character, string> item = m_queue.Dequeue();
                StartCoroutine(Show(item.Key, item.Value));
            }
            else {
                m_active = false;
            }
        }
    }

} // Boomtown namespace
