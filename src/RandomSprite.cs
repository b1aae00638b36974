/*
 * Picks one of the serialized sprites at random on Awake and, if enabled, flips it horizontally
 * with even odds.
 */
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class RandomSprite : MonoBehaviour
    {
        [SerializeField] private Sprite[] m_sprites;
        [SerializeField] private bool m_randomFlip;
        private SpriteRenderer m_renderer;

        private void Awake() {
            m_renderer = GetComponent<SpriteRenderer>();
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
            // 1.
            m_renderer.sprite = m_sprites[Random.Range(0, m_sprites.Length)];
            if (m_randomFlip) {
                m_renderer.flipX = (Random.Range(0, 2) == 1);
            }
        }
    }
}
