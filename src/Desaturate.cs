using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Camera effect that tints the view with the fog colour; TacticalHUD sets the colour every
    /// frame.
    /// </summary>
    public class Desaturate : MonoBehaviour
    {
        [SerializeField] private Color m_color = Color.white;

        public Color Color
        {
            get { return m_color; }
        }

        public void SetColor(Color color)
        {
            m_color = color;
        }
    }
}
