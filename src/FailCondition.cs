/*
 * Base for mission fail checks: each frame Update polls the subclass's HasFailed until it first
 * returns true, then plays the failure banner with this condition.
 */
using UnityEngine;

namespace Boomtown
{
    public abstract class FailCondition : MonoBehaviour
    {
        [SerializeField] protected string m_failureText;
        public string FailureText
        {
            get
            {
                return m_failureText;
            }
        }

        /// <summary>
        /// Once set, polling stops, so the banner plays only once.
        /// </summary>
        private bool m_failed = false;

        private void Update()
        {
            if(!m_failed && HasFailed())
            {
                Game.UI.ObjectiveBanner.PlayFailureBanner(this);
                m_failed = true;
            }
        }

        public abstract bool HasFailed();
    }
}
