using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Moves the building label between the UI layer and the default layer 0, depending on input
    /// mode, every frame.
    /// </summary>
    public class BuildingName : MonoBehaviour
    {
        void Update()
        {
            if (Game.PlayerInput.IsInTacticsMode())
            {
                // When in tactics mode move me to the UI layer so it stays when the Canvases render to RenderTextures
                gameObject.layer = Game.UILayer;
            }
            else
            {
                gameObject.layer = 0;
            }
        }
    }
}
