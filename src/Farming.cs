/*
 * Holds the farm a character works and a circular cursor over its tiles, taken from farm.GetRandom
 * in Init.
 */
using UnityEngine;

namespace Boomtown
{
    public class Farming : MonoBehaviour
    {
        public CircularIterator<FarmTile> m_currentTile;

        public Farm Farm { get; private set; }

        public void Init(Farm farm)
        {
            Farm = farm;
            m_currentTile = farm.GetRandom();
        }
    }
}
