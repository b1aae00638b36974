using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Boomtown {
    /// <summary>
    /// Announces each secured area with its bonus, one at a time. Areas secured while a banner is
    /// showing wait in a FIFO queue, as in NicknameBanner.
    /// </summary>
    public class BonusBanner : MonoBehaviour {
        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private TMP_Text m_title;
        [SerializeField] private TMP_Text m_text;

        [SerializeField] private float m_fadeTime = 0.5f;
        [SerializeField] private float m_bannerDuration = 3f;

        private bool m_active;
        private Queue<Area> m_queue = new Queue<Area>();

        private void Awake() {
            Game.UI.BonusBanner = this;
            m_canvasGroup.alpha = 0f;
        }

        public void Queue(Area area) {
            m_queue.Enqueue(area);
            if (!m_active) {
                StartCoroutine(Show());
            }
        }

        IEnumerator Show() {
            m_active = true;
            while (m_queue.Count > 0) {
                Area area = m_queue.Dequeue();
                m_title.text = area.GetNameString() + " secured";
                m_text.text = area.GetShortBonusString();

                yield return Timer.Set(this, m_fadeTime, (elapsed) => m_canvasGroup.alpha = elapsed);
                yield return new WaitForSecondsRealtime(m_bannerDuration);
                yield return Timer.Set(this, m_fadeTime, (elapsed) => m_canvasGroup.alpha = 1f - elapsed);
            }
            m_active = false;
        }
    }
} // Boomtown namespace
