/*
 * A Button subclass that shows a tip on click and switches to the help cursor while hovered. The
 * title, content and icon come from the inspector or from Set, which LineupDetails calls for each
 * talent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Boomtown
{
    public class MouseOverTip : Button, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private string m_title;
        [SerializeField]
        private string m_content;
        [SerializeField]
        private Sprite m_icon;

        public void Set(string title, string content, Sprite icon)
        {
            m_title = title;
            m_content = content;
            m_icon = icon;
        }

        /// <summary>
        /// These overrides do not call the base Button methods. As a result, onClick is never
        /// invoked and the hover and press colour transitions do not run.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            Frontend.Instance.ShowTip(m_title, m_content, m_icon);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            Frontend.Instance.SetHelpCursor();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            Frontend.Instance.SetNormalCursor();
        }
    }
}
