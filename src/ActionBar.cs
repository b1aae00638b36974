using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// The mission HUD's action bar; it registers itself as Game.UI.ActionBar.
    /// </summary>
    public class ActionBar : MonoBehaviour
    {
        private void Awake()
        {
            Game.UI.ActionBar = this;
        }
    }
}
