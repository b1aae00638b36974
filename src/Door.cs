using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// A building's door. While locked, its collider (on the door layer) blocks the way and the
    /// sight through it; unlocked, it lets both through.
    /// </summary>
    public class Door : MonoBehaviour, IDatabaseObject
    {
        [SerializeField] private bool m_locked;

        private ID<Door> m_id;
        private Collider m_collider;

        public bool HasLock { get { return m_locked; } }

        private void Awake()
        {
            m_id = Database<Door>.Register(this);
            m_collider = GetComponent<Collider>();
            m_collider.enabled = m_locked;
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void SetLocked(bool locked)
        {
            m_locked = locked;
            m_collider.enabled = locked;
            // The walkable graph around the door changes with it.
            AstarPath.active.UpdateGraphs(m_collider.bounds);
        }
    }
}
