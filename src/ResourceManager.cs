namespace Boomtown
{
    /// <summary>
    /// Reports the town's resources: the resource items that exist now, lying in the world or
    /// carried. Coal loaded onto a train is destroyed, so it no longer counts.
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Nothing to set up: counts are read from the item database when asked.
        /// </summary>
        public void Init()
        {
        }

        public static string GetResourceName(Item.Type type)
        {
            return type.ToString();
        }

        /// <summary>
        /// Sums the stacks of the type in the item database, e.g. stacks of 5 and 3 coal give 8.
        /// </summary>
        public int GetResourceCount(Item.Type type)
        {
            int count = 0;
            foreach (Item item in Database<Item>.Dump())
            {
                ResourceItem resource = item as ResourceItem;
                if (resource != null && resource.m_type == type)
                {
                    count += resource.Count;
                }
            }
            return count;
        }
    }
}
