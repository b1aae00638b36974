/*
 * Plays an idle horse's animation by picking graze, tail-wag or idle at random and holding each
 * for its own time, until play stops. The tint is applied in Awake and again on every inspector
 * edit through OnValidate.
 */
using System.Collections;
using UnityEngine;

namespace Boomtown
{
    public class Horse : MonoBehaviour
    {
        [SerializeField]
        private Color m_color;
        [SerializeField]
        private SpriteRenderer m_renderer;

        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private float m_idleTime;
        [SerializeField]
        private int m_grazeId;
        [SerializeField]
        private float m_grazeWeight;
        [SerializeField]
        private float m_grazeTime;

        [SerializeField]
        private int m_wagId;
        [SerializeField]
        private float m_wagWeight;
        [SerializeField]
        private float m_wagTime;

        /// <summary>
        /// Animator integer parameter that selects the state, where 0 means idle.
        /// </summary>
        private const string STATE = "state";

        private void Awake()
        {
            m_renderer.color = m_color;
        }

        private void OnValidate()
        {
            m_renderer.color = m_color;
        }

        private IEnumerator Start()
        {
            Character.SortObjectToDepth(transform, 0);
            yield return new WaitForSeconds(2);

            while(Game.IsPlaying)
            {
                // Random.value lies in 0 to 1, so the weights act as cumulative bands: with graze
                // 0.3 and wag 0.2, a roll of 0.25 grazes, 0.4 wags and 0.7 idles. If the weights
                // add up to 1 or more, there is no idle band.
                float random = Random.value;
                int prevState = m_animator.GetInteger(STATE);
                
                if (random <= m_grazeWeight)
                {
                    if (prevState != m_grazeId)
                    {
                        m_animator.SetInteger(STATE, m_grazeId);
                        // The hold time starts only once layer 0 enters its transition. If the
                        // state is picked again, this wait is skipped and it simply holds again.
                        yield return new WaitUntil(() => m_animator.IsInTransition(0));
                    }
                    yield return new WaitForSeconds(m_grazeTime);
                }
                else if (random <= m_grazeWeight + m_wagWeight)
                {
                    if (prevState != m_wagId)
                    {
                        m_animator.SetInteger(STATE, m_wagId);
                        yield return new WaitUntil(() => m_animator.IsInTransition(0));
                    }
                    yield return new WaitForSeconds(m_wagTime);
                }
                else
                {
                    if (prevState != 0)
                    {
                        m_animator.SetInteger(STATE, 0);
                        yield return new WaitUntil(() => m_animator.IsInTransition(0));
                    }
                    yield return new WaitForSeconds(m_idleTime);
                }
            }
        }
    }
}
