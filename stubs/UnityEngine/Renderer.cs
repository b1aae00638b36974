// Stand-in for Unity's renderers (UnityEngine): Renderer, SpriteRenderer, LineRenderer, TrailRenderer; plain state, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_material;
        [System.NonSerialized] private bool m_ownMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>Like Unity, reading material gives this renderer its own material (a copy of the shared one).</summary>
        public Material material
        {
            get
            {
                if (!m_ownMaterial)
                {
                    m_material = m_material != null ? new Material(m_material) : new Material();
                    m_ownMaterial = true;
                }
                return m_material;
            }
            set { m_material = value; m_ownMaterial = true; }
        }

        public Material sharedMaterial
        {
            get { return m_material; }
            set { m_material = value; m_ownMaterial = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> m_positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public Gradient colorGradient { get; set; } = new Gradient();
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public LineTextureMode textureMode { get; set; }

        public int positionCount
        {
            get { return m_positions.Count; }
            set
            {
                while (m_positions.Count < value) m_positions.Add(Vector3.zero);
                if (m_positions.Count > value) m_positions.RemoveRange(value, m_positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // Writing past the end grows the line in this stub and fills any gap with zero points.
            // Unity never resizes the line on SetPosition and reports an out-of-range index as an
            // error instead.
            if (index >= m_positions.Count) positionCount = index + 1;
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return m_positions[index]; }
    }

    public class TrailRenderer : Renderer
    {
    }
}
