/*
 * Base for menu screens. Awake hides every direct child unless m_startEnabled is set, TransitionIn
 * shows only the objects listed in m_startVisible, and TransitionOut hides every direct child
 * again. Back hands off to Frontend's default back handling.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    public class MenuScreen : MonoBehaviour
    {
        [SerializeField] bool m_startEnabled;
        [SerializeField] GameObject[] m_startVisible = null;

        List<GameObject> m_startVisibleList;

        protected virtual void Awake()
        {
            if (!m_startEnabled)
            {
                Disable();
            }

            m_startVisibleList = m_startVisible.ToList();
        }

        public virtual void TransitionIn()
        {
            Enable();
        }

        public virtual void TransitionOut()
        {
            Disable();
        }
        
        void Enable()
        {
            foreach (var startVisibleElement in m_startVisibleList)
            {
                startVisibleElement.SetActive(true);
            }
        }
        /// <summary>
        /// Only direct children are deactivated; the screen object itself stays active, so its own
        /// scripts keep running.
        /// </summary>
        void Disable()
        {
            for (int i = 0; i < this.transform.childCount; i++)
            {
                this.transform.GetChild(i).gameObject.SetActive(false); 
            }
        }

        public virtual void Back()
        {
            Frontend.Instance.DefaultBack();
        }
    }
}
