// Stand-in for the LOS asset's LOSVisibilityInfo: each frame, the list of sources that see this object.
using System.Collections.Generic;
using UnityEngine;

namespace LOS
{
    public class LOSVisibilityInfo : MonoBehaviour
    {
        /// <summary>The layers that block sight.</summary>
        [SerializeField] protected LayerMask m_RaycastLayerMask;
        readonly List<ILOSSource> visibleSources = new List<ILOSSource>();

        public List<ILOSSource> VisibleSources { get { return visibleSources; } }

        protected virtual void Update() { UpdateVisibleSources(); }

        /// <summary>Tests every LOS source against this object's position; changes go to UpdateList.</summary>
        protected virtual void UpdateVisibleSources()
        {
            foreach (LOSSource source in LOSManager.Instance.LOSSources.ToArray())
            {
                bool visible = LOSHelper.CheckVisibility(source, transform.position, m_RaycastLayerMask.value);
                if (visible != visibleSources.Contains(source)) UpdateList(source, visible);
            }
        }

        protected virtual void UpdateList(ILOSSource losSource, bool isVisible)
        {
            if (isVisible) visibleSources.Add(losSource);
            else visibleSources.Remove(losSource);
        }
    }
}
