using UnityEngine;
using UnityEngine.EventSystems;

namespace Boomtown
{
    /// <summary>
    /// Plays the front end's hover and click sounds for the UI element it sits on. Disabling the
    /// component silences it, since pointer events only reach enabled components.
    /// </summary>
    public class ButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            Frontend.Instance.Music.PlayHover();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Frontend.Instance.Music.PlayClick();
        }
    }
}
