/*
 * Overrides the base sprite sort so the main renderer and every child renderer are each sorted to
 * depth through Character.SortObjectToDepth, shifted by a serialized adjustment.
 */
using UnityEngine;

namespace Boomtown
{
    public class AdvancedSpriteController : SpriteController
    {
        /// <summary>
        /// Offset passed to every depth sort; zero leaves the plain sorted depth.
        /// </summary>
        [SerializeField] private float m_adjustment = 0;

        protected override void Sort() {
            if (m_renderer != null) {
                Character.SortObjectToDepth(m_renderer.transform, m_adjustment);
            }
            if (m_childRenderers != null) {
                foreach (var child in m_childRenderers) {
                    Character.SortObjectToDepth(child.transform, m_adjustment);
                }
            }
        }
    }
}
