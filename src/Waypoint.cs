/*
 * A component whose only content is one settable boolean named set.
 */
namespace Boomtown
{
    public class Waypoint : UnityEngine.MonoBehaviour
    {
        public bool set { get; set; }
    }
}
