/*
 * Holds at most one stack or item per item type, within a total weight capacity. Items are stored
 * as database ids and resolved each time they are used, so a slot whose item no longer resolves
 * adds no weight. Taking an item sets it Stowed and parents it here; resources merge into an
 * existing stack of their type, and partial takes split the stack first. Dropping releases the
 * item into the world or merges it into a pile on the current tile, and transferring hands out an
 * id, splitting the stack when fewer units are asked for.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public class Inventory : MonoBehaviour
    {
        [SerializeField]
        private int m_capacity = 10;
        /// <summary>
        /// Keyed by item type, so a second non-resource item of a type already held is refused
        /// rather than stacked.
        /// </summary>
        private Dictionary<Item.Type, ID<Item>> m_slots = new Dictionary<Item.Type, ID<Item>>();

        public int GetAvailableCapacity()
        {
            int takenWeight = 0;
            
            foreach (ID<Item> id in m_slots.Values)
            {
                Item item;
                if (id.Get(out item))
                {
                    // Resource weight is single weight times count: with capacity 10 and 3 coal of
                    // weight 2, 10 - 6 = 4 is left.
                    takenWeight += item.GetWeight();
                }
            }

            return m_capacity - takenWeight;
        }

        public bool HasItem(Item.Type type)
        {
            return m_slots.ContainsKey(type);
        }

        public bool TakeItem(ID<Item> id)
        {
            Item item;
            // An id that no longer resolves takes nothing and returns false.
            if (id.Get(out item))
            {
                if (item is ResourceItem)
                {
                    return TakeItem((ResourceItem)item, id);
                }
                else if ((this.GetAvailableCapacity() >= item.GetWeight()) && !m_slots.ContainsKey(item.m_type))
                {
                    // Non-resource items need both enough free weight and a free slot for their
                    // type.
                    item.SetState(Item.State.Stowed);
                    item.SetOwner(this);
                    m_slots[item.m_type] = id;
                    return true;
                }
            }
            return false;
        }

        private bool TakeItem(ResourceItem item, ID<Item> id)
        {
            // The whole incoming stack's weight must fit, even if only part of it will merge.
            if (this.GetAvailableCapacity() >= item.GetWeight())
            {
                if (!m_slots.ContainsKey(item.m_type))
                {
                    item.SetState(Item.State.Stowed);
                    item.SetOwner(this);
                    m_slots[item.m_type] = id;
                }
                else
                {
                    Item existingItem;
                    if (m_slots[item.m_type].Get(out existingItem))
                    {
                        (existingItem as ResourceItem).Combine(item);
                        // Combine leaves on item what the held stack could not absorb; a leftover
                        // stays where it was, so the item was not wholly taken.
                        return item.Count <= 0;
                    }
                }
                return true;
            }
            return false;
        }

        public bool TakeItemCount(ID<Item> id, int count)
        {
            Item item;
            // if item exists
            if  (id.Get(out item))
            {
                ResourceItem resourceItem = item as ResourceItem;
                // if item is not a resource, return false
                if (resourceItem == null)
                    return false;
                // if capacity will exceed weight limit, return false
                if (this.GetAvailableCapacity() >= resourceItem.GetSingleWeight() * count)
                {
                    // if the amount of the resource in the item is greater than count
                    if (resourceItem.Count > count)
                    {
                        // split and try to add the split
                        ID<Item> splitResourceId = resourceItem.Split(count);
                        Item splitItem;
                        // The split subtracts count from the source and registers a new item
                        // holding count units: splitting 3 from 5 leaves 2 in the source and 3 in
                        // the new item.
                        ResourceItem splitResource = splitResourceId.Get(out splitItem) ? splitItem as ResourceItem : null;
                        if (splitResource == null)
                            return false;

                        // The split item then goes the same way as a whole take: into a fresh
                        // slot, or merged into the held stack.
                        if (!m_slots.ContainsKey(splitResource.m_type))
                        {
                            splitResource.SetState(Item.State.Stowed);
                            splitResource.SetOwner(this);
                            m_slots[splitResource.m_type] = splitResourceId;
                        }
                        else
                        {
                            Item existingItem;
                            if (m_slots[splitResource.m_type].Get(out existingItem))
                            {
                                (existingItem as ResourceItem).Combine(splitResource);
                                // What the held stack could not absorb goes back to the stack it
                                // was split from, so the count was not wholly taken.
                                if (splitResource.Count > 0)
                                {
                                    resourceItem.Combine(splitResource);
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                    // try to add the entire item
                    else if (resourceItem.Count == count)
                    {
                        // Taking exactly the whole count is a plain take, and asking for more than
                        // the stack holds falls through to false.
                        return TakeItem(id);
                    }
                }
            }
            return false;
        }

        public bool TakeItemMaxCount(ID<Item> id)
        {
            Item item;
            // if item exists
            if  (id.Get(out item))
            {
                ResourceItem resourceItem = item as ResourceItem;
                // if item is not a resource, return false
                if (resourceItem == null)
                    return false;
                // Units that fit, by integer division: 7 free weight at 2 each gives 3.
                // GetSingleWeight must be above zero, or this throws DivideByZeroException.
                int availableCapacity = GetAvailableCapacity() / resourceItem.GetSingleWeight();

                // no capacity - nothing was taken
                if (availableCapacity <= 0)
                    return false;

                // can take whole thing
                if (resourceItem.Count <= availableCapacity)
                {
                    // With room for 3 units, a stack of 3 or fewer is taken whole, while a stack
                    // of 5 has 3 split off and the rest left where it was.
                    return TakeItem(id);
                }
                // take partial
                else
                {
                    return TakeItemCount(id, availableCapacity);
                }
            }
            return false;
        }

        /// <summary>
        /// The Failed values leave the inventory unchanged, and PartialDrop leaves the remainder in
        /// its slot.
        /// </summary>
        public enum DropItemResult
        {
            Success,
            PartialDrop, // dropped some portion onto a pile
            Failed_TileMismatch, // could not drop onto a pile of a different resource
            Failed_TileOccupied, // could not drop onto a pile that is full
            Failed_MissingItem // we don't own an item of this type
        }

        public DropItemResult DropItem(Item.Type type)
        {
            if (m_slots.ContainsKey(type))
            {
                ID<Item> id = m_slots[type];
                Item item;
                
                if (id.Get(out item))
                {
                    // The pile is looked up on the tile under this inventory's own transform.
                    Item existingItem = ItemDatabase.FindItemOnTile(Tile.WorldToTile(transform.position));
                    if (existingItem != null)
                    {
                        if (existingItem.m_type == type)
                        {
                            ResourceItem resourceExistingItem = existingItem as ResourceItem;
                            if (resourceExistingItem != null)
                            {
                                if (resourceExistingItem.IsFull())
                                {
                                    // can't drop, tile is full
                                    return DropItemResult.Failed_TileOccupied;
                                }
                                
                                ResourceItem resourceItem = item as ResourceItem;
                                // When the dropped stack fits wholly, Combine destroys it, which
                                // already clears its slot through OnItemDestroyed; the Remove
                                // below then finds nothing to remove.
                                resourceExistingItem.Combine(resourceItem);
                                if (resourceItem.Count <= 0)
                                {
                                    // combine succeeded
                                    m_slots.Remove(type);
                                    return DropItemResult.Success;
                                }
                                // combine failed, leftover
                                else
                                {
                                    // Example: with a pile of 8 out of a maximum of 10 and 5 held,
                                    // the pile reaches 10 and 3 stay held.
                                    return DropItemResult.PartialDrop;
                                }
                            }
                            // existing item is not a resource item, something is wrong
                            return DropItemResult.Failed_TileMismatch;
                        }
                        // can't drop this item on top of another item
                        return DropItemResult.Failed_TileMismatch;
                    }
                    else
                    {
                        // SetState runs before SetOwner, so the tile and zone are worked out while
                        // the object still sits at the owner's position; only then is it
                        // unparented and pushed to the object depth.
                        m_slots.Remove(type);
                        item.SetState(Item.State.InWorld);
                        item.SetOwner(null);
                        return DropItemResult.Success;
                    }
                }
                // The type has a slot, but its item no longer resolves, and that stale slot is
                // kept.
                return DropItemResult.Failed_MissingItem;
            }
            return DropItemResult.Failed_MissingItem;
        }

        public bool HoldItem(Item.Type type)
        {
            if (m_slots.ContainsKey(type))
            {
                ID<Item> id = m_slots[type];
                Item item;
                
                if (id.Get(out item))
                {
                    // Only the state and sprite change; the item keeps its slot and owner.
                    item.SetState(Item.State.Held);
                    return true;
                }
            }
            return false;
        }

        public ID<Item> TransferItem(Item.Type type, int count)
        {
            if (m_slots.ContainsKey(type))
            {
                ID<Item> id = m_slots[type];
                Item item;
                
                if (id.Get(out item))
                {
                    ResourceItem resourceItem = item as ResourceItem;

                    if (resourceItem != null)
                    {
                        // When 5 are held, asking for 2 splits off a new 2-unit item and keeps 3,
                        // while asking for 5 or more hands over the whole stack and frees the
                        // slot. The owner and state of a handed-over item are not changed here.
                        if (resourceItem.Count > count)
                        {
                            return resourceItem.Split(count);
                        }
                        else
                        {
                            m_slots.Remove(type);
                            return id;
                        }
                    }
                }
            }
            // Returned for a missing slot, an id that no longer resolves, or a non-resource item.
            return ID<Item>.Invalid;
        }

        public void OnItemDestroyed(Item.Type type)
        {
            // Called from Item.Destroy so that a destroyed item stops taking up a slot.
            m_slots.Remove(type);
        }
    }
}
