/*
 * Records which mine a character works, and Mine stays null until SetMine runs.
 */
using UnityEngine;

namespace Boomtown
{
    public class Mining : MonoBehaviour
    {
        public Mine Mine { get; private set; }

        public void SetMine(Mine mine)
        {
            Mine = mine;
        }
    }
}
