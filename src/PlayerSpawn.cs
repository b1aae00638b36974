using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// A gang member's spawn point. Players take the points in ascending number order, so number 1
    /// is the first member of the manifest.
    /// </summary>
    public class PlayerSpawn : MonoBehaviour
    {
        public int m_number = 1;
        public bool m_noSpawnWeapon;

        // Like the mission and the railroad, this relies on Game waking first.
        private void OnEnable()
        {
            Game.Spawn.AddPlayerSpawn(this);
        }

        private void OnDisable()
        {
            Game.Spawn.RemovePlayerSpawn(this);
        }
    }
}
