// Stand-in for Dungeon Architect's Dungeon, DungeonModel and Volume components.
using UnityEngine;

namespace DungeonArchitect
{
    public class Dungeon : MonoBehaviour
    {
        /// <summary>The model component on the dungeon's object (e.g. a GridDungeonModel).</summary>
        public DungeonModel ActiveModel { get { return GetComponent<DungeonModel>(); } }
    }

    public abstract class DungeonModel : MonoBehaviour { }

    /// <summary>A box volume: centred on the transform, sized by its scale. Gizmos are not drawn here.</summary>
    public class Volume : MonoBehaviour
    {
        public Color COLOR_WIRE = Color.yellow;
        public Color COLOR_SOLID_DESELECTED = new Color(1f, 1f, 0f, 0f);
        public Color COLOR_SOLID = new Color(1f, 1f, 0f, 0.1f);

        protected virtual void DrawGizmo(bool selected) { }

        public Bounds GetBounds()
        {
            return new Bounds(transform.position, transform.localScale);
        }
    }
}
