/*
 * Scene component holding the serialized boundary material, colors and line width. Area reads
 * these through Game.AreaAssets, which this component's Awake points at itself, so it must wake
 * before any Area's Start.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Colors and assets specific to area visuals
    /// </summary>
    public class AreaAssets : MonoBehaviour
    {
        [SerializeField]
        private Material m_booundaryMaterial;

        [SerializeField]
        private Color m_neutralColor;

        [SerializeField]
        private Color m_friendlyColor;

        [SerializeField]
        private Color m_friendlyTextColor;

        /// <summary>
        /// Used when the inspector leaves it unchanged. Area applies it to both ends of its
        /// boundary line.
        /// </summary>
        [SerializeField]
        private float m_boundaryWidth = 0.25f;

        public float BoundaryWidth
        {
            get
            {
                return m_boundaryWidth;
            }
        }

        public Material BoundaryMaterial
        {
            get
            {
                return m_booundaryMaterial;
            }
        }

        public Color NeutralColor
        {
            get
            {
                return m_neutralColor;
            }
        }

        public Color FriendlyColor
        {
            get
            {
                return m_friendlyColor;
            }
        }

        public Color FriendlyTextColor
        {
            get
            {
                return m_friendlyTextColor;
            }
        }

        /// <summary>
        /// With several instances in a scene, the last one to wake is the one Areas use.
        /// </summary>
        private void Awake()
        {
            Game.AreaAssets = this;
        }
    }
}
