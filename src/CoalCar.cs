/*
 * Tracks a coal car's load against a fixed capacity of 1000 and fills it by consuming coal
 * resource items.
 */
using Boomtown;
using UnityEngine;

namespace Boomtown
{
	public class CoalCar : TrainCar
	{
		public CoalCar() : base(TrainCar.Type.Coal)
		{
		}

		private int m_load = 0;
		private int m_capacity = 1000;

		public bool IsFull()
	    {
			return m_load == m_capacity;
	    }

		public void LoadCoalItem(ID<Item> id)
	    {
			if (!id.Get(out Item item))
			{
				return;
			}
			if (!(item is ResourceItem))
	        {
				return;
	        }
			ResourceItem resource = item as ResourceItem;
			if(resource.m_type != Item.Type.Coal)
	        {
				Debug.LogError("Attempted to load " + resource.m_type + " into a coal car");
	        }
			if (!IsFull())
	        {
				// An item is taken only if all of it fits. With 900 loaded, a count of 100 reaches
				// exactly 1000 and is destroyed, while 150 logs an error and leaves the item
				// intact.
				if (m_capacity >= m_load + resource.Count)
	            {
					m_load += resource.Count;
					id.Destroy();
				}
				else
	            {
					Debug.LogError("Attemped to load more coal than the car has room.");
				}
			}
	    }

		public int GetAvailableCapacity()
	    {
			return m_capacity - m_load;
	    }
	}
}
