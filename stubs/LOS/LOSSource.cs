// Stand-in for the LOS asset's ILOSSource and LOSSource: a viewer registered with the LOSManager.

// Its range is its camera's far clip plane, its cone the camera's field of view.
using UnityEngine;

namespace LOS
{
    public interface ILOSSource
    {
        GameObject GameObject { get; }
    }

    public class LOSSource : MonoBehaviour, ILOSSource
    {
        protected Camera m_Camera;
        protected Bounds m_CameraBounds;
        protected Plane[] m_FrustumPlanes = new Plane[6];

        public GameObject GameObject { get { return gameObject; } }
        public Camera SourceCamera { get { return m_Camera; } }
        /// <summary>A source takes part in visibility while it is live.</summary>
        public bool IsVisible { get { return isActiveAndEnabled; } }
        public virtual bool IsRendering { get { return IsVisible; } }
        public Color MaskColor { get; set; }
        public float DistanceFade { get; set; }

        protected virtual void Awake()
        {
            if (m_Camera == null) m_Camera = GetComponent<Camera>();
        }

        protected virtual void OnEnable()
        {
            LOSManager.Instance.AddLOSSource(this);
            if (m_Camera != null)
            {
                LOSHelper.InitSourceCamera(m_Camera);
                m_CameraBounds = LOSHelper.CalculateSourceBounds(m_Camera);
                LOSHelper.ExtractFrustumPlanes(m_FrustumPlanes, m_Camera);
            }
        }

        protected virtual void OnDisable()
        {
            LOSManager.Instance.RemoveLOSSource(this);
        }
    }
}
