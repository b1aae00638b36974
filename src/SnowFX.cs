/*
 * Destroys its whole game object at start when the snow effect setting is off.
 */
using UnityEngine;

namespace Boomtown
{
    public class SnowFX : MonoBehaviour
    {
        private void Start() {
            if (!Game.Settings.m_snowFX) {
                DestroyImmediate(this.gameObject);
            }
        }
    }
}
