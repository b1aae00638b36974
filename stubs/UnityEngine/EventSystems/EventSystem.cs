// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the current selection; the host
// says whether the pointer is over UI.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        GameObject m_Selected;
        bool m_Selecting;

        /// <summary>Set by the host: whether the pointer is over a UI object.</summary>
        public bool pointerOverGameObject;

        public GameObject currentSelectedGameObject { get { return m_Selected; } }
        public bool alreadySelecting { get { return m_Selecting; } }

        protected override void OnEnable() { current = this; }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>Deselects the old object and selects the new one, telling their handlers.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            if (m_Selecting || selected == m_Selected) return;
            m_Selecting = true;
            GameObject old = m_Selected;
            m_Selected = selected;
            ExecuteEvents.Execute(old, data, ExecuteEvents.deselectHandler);
            ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }
    }
}
