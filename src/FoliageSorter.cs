using UnityEngine;

namespace Boomtown
{
    public class FoliageSorter : MonoBehaviour
    {
        private Renderer m_renderer;

        private void Start() {
            // Prefers a renderer on this object, otherwise the first one found among its children.
            m_renderer = GetComponent<Renderer>() != null ? GetComponent<Renderer>() : GetComponentInChildren<Renderer>();

            // HACK WARNING: Bring all foliage closer to the camera so it draws above characters. 
            // This should be data driven but isn't. We should consider 'hacking' data at runtime.
            var pos = m_renderer.transform.position;
            pos.y = 0.5f;
            m_renderer.transform.position = pos;
        }

    }
}
