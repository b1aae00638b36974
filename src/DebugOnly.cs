/*
 * Hides every child object on Awake and, in debug builds, shows or hides all of them with the
 * backquote key, keeping the state in m_enabled for subclasses.
 */
using UnityEngine;

namespace Boomtown
{
    public class DebugOnly : MonoBehaviour
    {
        protected bool m_enabled;

        private void Awake() {
            Enable(false);
        }

        void Update() {
            if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.BackQuote)) {
                Enable(!m_enabled);
            }
        }

        private void Enable(bool enable) {
            for (int i = 0; i < transform.childCount; ++i) {
                transform.GetChild(i).gameObject.SetActive(enable);
            }
            m_enabled = enable;
        }
    }
}
