/*
 * Fades a single tip text in or out over 0.5 seconds of unscaled time; the text stays enabled and
 * only its alpha changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
    public class TipManager : MonoBehaviour {
        [SerializeField] private TMP_Text m_tip;

        private void Awake() {
            Game.UI.Tip = this;
            m_tip.enabled = true;
            m_tip.canvasRenderer.SetAlpha(0f);
        }

        public void Show(string text) {
            m_tip.text = text;
            m_tip.CrossFadeAlpha(1f, 0.5f, true);
        }

        public void Hide() {
            m_tip.CrossFadeAlpha(0f, 0.5f, true);
        }
    }
}
