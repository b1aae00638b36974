/*
 * Wraps a database-registered item whose visible GameObject is created only when the item first
 * leaves State.None. Its weight and sprites come from the ItemData found for its type. SetState
 * picks the sprite and, for InWorld, claims a tile and a zone, while SetOwner parents the object
 * to an inventory or releases it at world depth. Destroy tells the owning inventory and removes
 * the object.
 */
using UnityEngine;

namespace Boomtown
{
    public class Item : IDatabaseObject
    {
        public enum State
        {
            None,
            Held,
            Stowed,
            InWorld
        }

        public enum Type
        {
            Coal,
            Water
        }

        public readonly Type m_type;

        private int m_weight;

        private State m_state;
        private GameObject m_gameObject;
        private Sprite m_heldSprite;
        private Sprite m_worldSprite;
        private SpriteRenderer m_renderer;

        private Inventory m_owner;
        private ID<Item> m_id;

        private Tile m_tilePosition;

        public Item(Type type)
        {
            m_type = type;

            // If no data is found, the constructor stops here, so the item is never registered and
            // keeps a default id and zero weight.
            ItemData data = Game.FindItemData(type);
            if (data == null)
            {
                Debug.LogError("Failed to find item data for constructed item type " + type);
                return;
            }

            // This is a virtual call from the base constructor, so a subclass override such as
            // ResourceItem's runs before the subclass constructor body.
            ReadData(data);

            m_state = State.None;

            m_id = Database<Item>.Register(this);
        }

        public Zone m_zone { get; set; }

        public virtual void ReadData(ItemData data)
        {
            m_weight = data.m_weight;
            m_heldSprite = data.m_heldSprite;
            m_worldSprite = data.m_worldSprite;
        }

        public ID<Item> GetID()
        {
            return m_id;
        }

        public virtual int GetWeight()
        {
            return m_weight;
        }

        public Tile GetTilePosition()
        {
            return m_tilePosition;
        }

        public void SetState(State state)
        {
            m_state = state;
            // Only an item lying in the world holds a tile; InWorld sets it again below.
            m_tilePosition = Tile.Invalid;

            // The object and renderer are created lazily. Stowed keeps whatever sprite was set
            // before, so an item first set to Stowed shows no sprite.
            if (state != State.None && m_gameObject == null)
            {
                m_gameObject = new GameObject();
                m_gameObject.name = m_type.ToString();
                m_renderer = m_gameObject.AddComponent<SpriteRenderer>();
            }

            if (m_state == State.Held)
            {
                m_renderer.sprite = m_heldSprite;
            }
            else if (m_state == State.InWorld)
            {
                m_renderer.sprite = m_worldSprite;

                Tile tilePos = Tile.WorldToTile(GetWorldPosition());

                // if two items drop on the same tile, don't register this tile
                // so the UI doesn't break
                Item existingItem = ItemDatabase.FindItemOnTile(tilePos);
                if (existingItem != null)
                {
                    Debug.LogWarning("Emergency bump. Character should have dropped item on a valid tile but did not.");
                }
                else
                {
                    // A bumped item gets no tile so two items never claim the same tile for
                    // lookup.
                    m_tilePosition = tilePos;
                }

                // Zone sorting runs whether or not the tile was claimed.
                Game.ZoneManager.SortItemToZone(this);
            }
        }

        public void SetOwner(Inventory owner)
        {
            m_owner = owner;

            if (owner != null)
            {
                // This needs the GameObject, so SetState with a state other than None must be
                // called first. The object sits 0.25 above the owner's origin.
                m_gameObject.transform.parent = owner.transform;

                Vector3 localPosition = Vector3.zero;
                localPosition.y = 0.25f;
                localPosition.z = 0f;
                m_gameObject.transform.localPosition = localPosition;
            }
            else
            {
                m_gameObject.transform.parent = null;

                // Setting parent keeps the world position, so only the depth is then adjusted to
                // the object layer.
                m_gameObject.transform.position = Game.MapManager.PushToDepth(m_gameObject.transform.position, MapManager.MapLayer.Object);
            }
        }

        /// <summary>
        /// On the ground plane (y = 0), where characters walk: the sprite's depth is left out.
        /// </summary>
        public Vector3 GetWorldPosition()
        {
            // Returns the origin before the object exists.
            Vector3 position = m_gameObject == null ? Vector3.zero : m_gameObject.transform.position;
            position.y = 0;
            return position;
        }

        public Inventory GetOwner()
        {
            return m_owner;
        }

        public virtual void Destroy()
        {
            if (m_owner != null)
            {
                // Clears the owner's slot for this type, but the owner field itself is left as it
                // was.
                m_owner.OnItemDestroyed(m_type);
            }

            // A destroyed item no longer lies on its tile.
            m_tilePosition = Tile.Invalid;

            Object.Destroy(m_gameObject);
        }
    }
}
