// Stand-in for UIWidgets' Popup (a templated box with a title and message) and Notify (its slide pool).
using System.Collections.Generic;
using UnityEngine;

namespace UIWidgets
{
    public class Popup : MonoBehaviour
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public Sprite Icon { get; private set; }

        /// <summary>A new, hidden copy of this popup beside it, to be shown.</summary>
        public Popup Template()
        {
            var copy = Instantiate(this, transform.parent);
            copy.gameObject.SetActive(false);
            return copy;
        }

        public void Show(string title = null, string message = null, Vector3? position = null, Sprite icon = null,
            bool modal = false, Sprite modalSprite = null, Color? modalColor = null, Canvas canvas = null)
        {
            Title = title;
            Message = message;
            Icon = icon;
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }

    public class Notify : MonoBehaviour
    {
        static readonly List<RectTransform> freeSlides = new List<RectTransform>();

        /// <summary>Hands a finished slide-up panel back for reuse.</summary>
        public static void FreeSlide(RectTransform rectTransform)
        {
            if (!freeSlides.Contains(rectTransform)) freeSlides.Add(rectTransform);
        }
    }
}
