/*
 * Sets a fence sprite from the first comma-separated entry that parses as an integer within
 * SpriteRef.Fence's range; other entries are ignored, and the sprite stays unchanged if no entry
 * qualifies.
 */
using System;
using UnityEngine;

namespace Boomtown
{
    [ExecuteInEditMode]
    public class FenceSpriteLoader : MonoBehaviour 
    {
        private SpriteRenderer m_renderer;

        private void OnDungeonMessage(string message)
        {
            if (m_renderer == null)
            {
                m_renderer = GetComponent<SpriteRenderer>();
            }

            string[] split = message.Split(',');

            Sprite[] sprites = SpriteRef.Fence;

            foreach (var key in split)
            {
                int id;
                if (int.TryParse(key, out id) && id >= 0 && id < sprites.Length)
                {
                    m_renderer.sprite = sprites[id];
                    // The first valid index wins: given "x,7,2", 7 is used if Fence has more than
                    // seven sprites.
                    break;
                }
            }
        }
    }
}
