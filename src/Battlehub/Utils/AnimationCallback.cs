/*
 * Declares a generic callback taking an object, a value, a float t and a completion flag.
 */
using UnityEngine;

namespace Battlehub.Utils
{
    public delegate void AnimationCallback<TObj, TValue>(TObj obj, TValue value, float t, bool completed);
}
