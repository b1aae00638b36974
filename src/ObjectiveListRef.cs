/*
 * Publishes the ListViewIcons on this object as Game.UI.ObjectiveList when the component wakes.
 */
using UIWidgets;
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(ListViewIcons))]
    public class ObjectiveListRef : MonoBehaviour
    {
        void Awake()
        {
            Game.UI.ObjectiveList = GetComponent<ListViewIcons>();
        }
    }
}
