/*
 * Asset data for each item type: weight and sprites, with resource types also setting the largest
 * stack count.
 */
using UnityEngine;

namespace Boomtown
{
    [System.Serializable]
    public class ItemData : ScriptableObject
    {
        public Item.Type m_type;
        public int m_weight;
        public Sprite m_heldSprite;
        public Sprite m_worldSprite;
    }

    [System.Serializable]
    public class ResourceItemData : ItemData
    {
        public int m_maxCount;
    }
}
