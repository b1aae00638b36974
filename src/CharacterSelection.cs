using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// The ring under a character, shown while its controller is selected.
    /// </summary>
    public class CharacterSelection : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_renderer;

        private Character m_character;

        public void Init(Character character)
        {
            m_character = character;
            m_renderer.enabled = false;
        }

        private void Update()
        {
            if (m_character == null)
            {
                return;
            }
            CharacterController controller = m_character.Controller;
            m_renderer.enabled = controller != null && controller.IsSelected;
        }

        /// <summary>
        /// Hides the ring for good, as when the character dies.
        /// </summary>
        public void Disable()
        {
            m_renderer.enabled = false;
            enabled = false;
        }
    }
}
