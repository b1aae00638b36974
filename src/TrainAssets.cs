/*
 * Serializable pairing of a train colour with its engine and passenger sprites.
 */
using UnityEngine;

namespace Boomtown
{
	[System.Serializable]
	public class TrainAssets 
	{
		public TrainColor m_color;
		public Sprite m_engine;
	    public Sprite m_passenger;
	}
}
