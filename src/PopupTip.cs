/*
 * Implements a Popup that closes on Escape or on any pointer click on it. Each close runs the base
 * close first and then tells the Frontend instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UIWidgets;

namespace Boomtown
{
    public class PopupTip : Popup, IPointerClickHandler
    {
        public override void Close()
        {
            base.Close();
            Frontend.Instance.OnPopupClose(this);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Close();
        }
    }
}
