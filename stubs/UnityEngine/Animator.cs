// Stand-in for Unity's Animator (UnityEngine): integer parameters kept by name; no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> m_integers = new Dictionary<string, int>();
        [System.NonSerialized] private bool m_transitionStarted;

        public int GetInteger(string name)
        {
            int value;
            return m_integers.TryGetValue(name, out value) ? value : 0;
        }

        /// <summary>A changed value starts a transition, which IsInTransition reports once.</summary>
        public void SetInteger(string name, int value)
        {
            if (GetInteger(name) != value) m_transitionStarted = true;
            m_integers[name] = value;
        }

        public bool IsInTransition(int layerIndex)
        {
            bool started = m_transitionStarted;
            m_transitionStarted = false;
            return started;
        }
    }
}
