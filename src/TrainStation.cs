/*
 * Registers itself with the train manager on Awake; a later station replaces an earlier one.
 */
using UnityEngine;

namespace Boomtown
{
    public class TrainStation : MonoBehaviour
    {
        private void Awake()
        {
            Game.TrainManager.AddStation(this);
        }
    }
}
