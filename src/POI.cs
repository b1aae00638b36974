/*
 * Each frame, a subclass supplies a world position, and the UI marker is placed at that point's
 * screen location while the point lies inside a border inset from the viewport edges. Otherwise
 * the marker is pinned to that border, with an arrow rotated toward the point. The marker is
 * deactivated in Awake, so Enable must be called before Update runs. While m_visible is set,
 * UpdateData runs after each reposition.
 */
using UnityEngine;
using UnityEngine.UI;

// Handles the modification of the POI when on and off screen

namespace Boomtown
{
    public abstract class POI : MonoBehaviour
    {
        protected Vector3 m_screenPosition;
        protected bool m_visible;

        public Image m_onScreenIcon;
        public Image m_offScreenIcon;
        public Image m_arrow;

        /// <summary>
        /// m_onScreen decides whether the on-screen icon is toggled, and m_offScreen decides
        /// whether the off-screen icon and arrow are toggled.
        /// </summary>
        protected bool m_onScreen = true;
        protected bool m_offScreen = true;

        protected abstract Vector3 GetOwnerWorldPosition();

        private void Awake()
        {
            Disable();
        }

        protected virtual void Update()
        {
            UpdateScreenPosition(GetOwnerWorldPosition());
            if (m_visible)
            {
                UpdateData();
            }
        }

        protected virtual void UpdateScreenPosition(Vector3 worldPosition)
        {
            var borderBuffer = Game.UI.POIManager.ScreenEdgeBuffer;
            float aspect = Camera.main.aspect;
            var borderRect = new Rect();

            borderRect.xMin = borderBuffer;
            borderRect.xMax = 1f - borderBuffer;
            // The vertical inset is scaled by aspect so the margin spans the same pixels on both
            // axes. A buffer of 0.05 at aspect 1.78 gives a y range of about 0.089 to 0.911.
            borderRect.yMin = (borderBuffer * aspect);
            borderRect.yMax = 1f - (borderBuffer * aspect);

            var viewportPosition = Camera.main.WorldToViewportPoint(worldPosition);

            if (borderRect.Contains(viewportPosition))
            {
                // The poi is on screen
                transform.position = Camera.main.WorldToScreenPoint(worldPosition);

                if (m_onScreen && m_onScreenIcon != null)
                {
                    m_onScreenIcon.gameObject.SetActive(true);
                }

                if (m_offScreen)
                {
                    if (m_offScreenIcon != null)
                    {
                        m_offScreenIcon.gameObject.SetActive(false);
                    }

                    if (m_arrow != null)
                    {
                        m_arrow.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // The poi is off screen, clamp it to the border
                Vector3 delta = viewportPosition;
                viewportPosition.x = Mathf.Clamp(viewportPosition.x, borderRect.xMin, borderRect.xMax);
                viewportPosition.y = Mathf.Clamp(viewportPosition.y, borderRect.yMin, borderRect.yMax);

                // This leaves delta as the offset from the clamped border point to the real
                // viewport point. For example, (1.3, 0.5) clamps to (0.95, 0.5), so delta is
                // (0.35, 0), and the arrow turns from up to point right.
                delta -= viewportPosition;
                if (m_arrow != null)
                {
                    m_arrow.transform.rotation = Quaternion.FromToRotation(Vector3.up, delta);
                }
                transform.position = Camera.main.ViewportToScreenPoint(viewportPosition);

                if (m_onScreen && m_onScreenIcon != null)
                {
                    m_onScreenIcon.gameObject.SetActive(false);
                }

                if (m_offScreen)
                {
                    if (m_offScreenIcon != null)
                    {
                        m_offScreenIcon.gameObject.SetActive(true);
                    }

                    if (m_arrow != null)
                    {
                        m_arrow.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// This is an empty hook that subclasses override. It is called only while m_visible is
        /// true.
        /// </summary>
        protected virtual void UpdateData()
        {
        }

        public void Enable()
        {
            // Reactivating the GameObject lets Unity resume calling Update.
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
