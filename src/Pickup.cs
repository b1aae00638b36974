using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Money or health lying on the ground, such as the money a character drops on death. A gang
    /// member who walks into its trigger takes it.
    /// </summary>
    public class Pickup : MonoBehaviour
    {
        public enum Reward
        {
            Money,
            Health
        }

        [SerializeField] private Reward m_reward;
        public int m_amount;

        [SerializeField] private SpriteRenderer m_renderer;
        [SerializeField] private Sprite m_bankerSprite;

        /// <summary>
        /// The banker's money shows as the bank's money bag.
        /// </summary>
        public void SetFromBanker()
        {
            m_renderer.sprite = m_bankerSprite;
        }

        private void OnTriggerEnter(Collider other)
        {
            Character character = other.GetComponent<Character>();
            if (character != null && character.IsPlayerOwned() && !character.IsDead)
            {
                character.GiveReward(m_reward, m_amount);
                // Deactivated at once so no one else takes it before it is destroyed.
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }
}
