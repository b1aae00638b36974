/*
 * Hides the required Image on this object as soon as the component wakes; the public Drag and Drop
 * hooks take no action.
 */
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    [RequireComponent(typeof(Image))]
    public class DragIndicator : MonoBehaviour 
    {
        private Image m_image;

        private void Awake()
        {
            m_image = GetComponent<Image>();
            m_image.enabled = false;
        }

        public void Drag()
        {
        }

        public void Drop()
        {
        }
    }
}
