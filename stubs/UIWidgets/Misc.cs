// Stand-in for UIWidgets' ImageAdvanced (an Image) and its array extensions.
using System;

namespace UIWidgets
{
    public class ImageAdvanced : UnityEngine.UI.Image { }

    public static class Extensions
    {
        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            foreach (T item in array) action(item);
        }
    }
}
