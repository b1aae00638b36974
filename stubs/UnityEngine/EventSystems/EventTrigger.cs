// Stand-in for Unity's EventTrigger (UnityEngine.EventSystems): a component the game only enables
// and disables; the host wires what the editor's entries would call.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
