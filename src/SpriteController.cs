using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Sorts a scene object's sprites by depth once it starts: the farther forward on the ground
    /// (lower z), the closer to the camera it draws.
    /// </summary>
    public class SpriteController : MonoBehaviour
    {
        [SerializeField] protected Renderer m_renderer;
        [SerializeField] protected Renderer[] m_childRenderers;

        protected virtual void Start()
        {
            Sort();
        }

        protected virtual void Sort()
        {
            if (m_renderer != null)
            {
                Character.SortObjectToDepth(m_renderer.transform);
            }
            if (m_childRenderers != null)
            {
                foreach (var child in m_childRenderers)
                {
                    Character.SortObjectToDepth(child.transform);
                }
            }
        }
    }
}
