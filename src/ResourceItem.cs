/*
 * A stackable item whose weight scales with its count. Stacks merge up to a per-type maximum and
 * split into new registered items.
 */
namespace Boomtown
{
    public class ResourceItem : Item
    {
        private int m_maxCount;
        public int Count { get; private set; }

        public ResourceItem(Type type, int count) : base(type)
        {
            Count = count;
        }

        public override void ReadData(ItemData data)
        {
            base.ReadData(data);

            if (data is ResourceItemData)
            {
                ResourceItemData resourceData = data as ResourceItemData;
                m_maxCount = resourceData.m_maxCount;
            }
        }

        public override void Destroy()
        {
            base.Destroy();

            // A zero count after destruction is what callers check to see that a merge absorbed
            // the whole stack.
            Count = 0;
        }

        public override int GetWeight()
        {
            return base.GetWeight() * Count;
        }

        public int GetSingleWeight()
        {
            return base.GetWeight();
        }

        public int GetMaxCount()
        {
            return m_maxCount;
        }

        public void Combine(ResourceItem item)
        {
            if (item.m_type == m_type)
            {
                // Overflow fills this stack and leaves the rest on the incoming item: with a
                // maximum of 10, this at 7 and 5 incoming, this becomes 10 and 2 stay on the
                // incoming item. With 3 incoming, this becomes 10 and the incoming item is
                // destroyed.
                if (Count + item.Count > m_maxCount)
                {
                    item.SubtractCount(m_maxCount - Count);
                    Count = m_maxCount;
                }
                else
                {
                    Count += item.Count;
                    item.Destroy();
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Resource type mismatch inside ResourceItem.Combine");
            }
        }

        private void SubtractCount(int count)
        {
            Count -= count;
        }

        public bool IsFull()
        {
            return Count >= m_maxCount;
        }

        public ID<Item> Split(int count)
        {
            // The new item is built and registered like any other, so it starts in State.None with
            // no owner.
            SubtractCount(count);
            ResourceItem newItem = new ResourceItem(m_type, count);
            return newItem.GetID();
        }
    }
}
