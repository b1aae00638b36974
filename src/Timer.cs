/*
 * Calls a progress callback once per frame for a set duration, inside a coroutine started on a
 * given MonoBehaviour. Set returns an enumerator that can be yielded to wait until the run
 * finishes, while SetWithoutYield only starts it. Time is unscaled unless scaled is true.
 */
using UnityEngine;
using System.Collections;

namespace Boomtown
{
    public static class Timer
    {
        public static IEnumerator Set(MonoBehaviour instance, float duration, System.Action<float> update, bool scaled = false)
        {
            yield return instance.StartCoroutine(Coroutine(duration, update, scaled));
        }

        public static void SetWithoutYield(MonoBehaviour instance, float duration, System.Action<float> update, bool scaled = false)
        {
            instance.StartCoroutine(Coroutine(duration, update, scaled));
        }

        private static IEnumerator Coroutine(float duration, System.Action<float> update, bool scaled)
        {
            float current = 0.0f, progress = 0.0f;

            // A duration of zero or less skips the loop entirely, so update is never called.
            while (current < duration)
            {
                current += !scaled ? Time.unscaledDeltaTime : Time.deltaTime;
                // Clamping makes the final call report exactly 1 even when the last frame
                // overshoots the duration.
                progress = Mathf.Clamp01(current / duration);

                update(progress);

                // Each step waits for the end of the frame before adding the next frame's delta.
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
