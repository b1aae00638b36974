/*
 * Swaps a building wall or floor sprite when OnDungeonMessage receives a comma-separated message.
 * Any key that matches a tag in SpriteRef.Buildings for this component's type selects entry m_id
 * of that tag's sprite array. The key "No SSAO" switches the material to
 * SpriteRef.DefaultSpriteMaterial. ExecuteInEditMode lets this run in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Boomtown
{
    [ExecuteInEditMode]
    public class BuildingSpriteLoader : MonoBehaviour
    {
        public enum Type
        {
            Wall,
            Floor
        }

        [SerializeField]
        private Type m_type;
        [SerializeField]
        private int m_id;

        private SpriteRenderer m_renderer;

        private void OnDungeonMessage(string message)
        {
            // The renderer is fetched on the first message rather than in a start-up method.
            if (m_renderer == null)
            {
                m_renderer = GetComponent<SpriteRenderer>();
            }

            string[] split = message.Split(',');

            Dictionary<string, Sprite[]> sprites = SpriteRef.Buildings[m_type];

            // Keys are handled in order, so in "A,B" where both tags exist, B's sprite is the one
            // left in place.
            foreach (var key in split)
            {
                if (key == "No SSAO")
                {
                    m_renderer.material = SpriteRef.DefaultSpriteMaterial;
                    continue;
                }

                if (!sprites.ContainsKey(key))
                {
                    continue;
                }

                // m_id must be a valid index into every matching tag's array.
                m_renderer.sprite = sprites[key][m_id];                
            }
        }
    }

    [System.Serializable]
    public class BuildingSpriteRefs
    {
        public string m_tag;
        public Sprite m_sprites;
    }
}
