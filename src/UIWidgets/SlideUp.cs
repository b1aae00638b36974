/*
 * Collapses a UI rect's height to zero at 200 units per second, then deactivates the object, and
 * disabling it hands the rect back through Notify.FreeSlide. Run starts the animation.
 * UnscaledTime chooses whether the animation follows real time or scaled game time.
 */
using UnityEngine;
using System.Collections;

namespace UIWidgets
{
    [RequireComponent(typeof(RectTransform))]
    public class SlideUp : MonoBehaviour
    {
        public bool UnscaledTime;
        private RectTransform rect;

        private void Awake() {
            rect = transform as RectTransform;
        }

        public void Run() {
            StartCoroutine(StartAnimation());
        }

        private IEnumerator StartAnimation() {
            yield return StartCoroutine(AnimationCollapse());
            gameObject.SetActive(false);
            yield break;
        }

        private void OnDisable() {
            Notify.FreeSlide(rect);
        }

        IEnumerator AnimationCollapse() {
            var max_height = rect.rect.height;
            var speed = 200f;

            // Duration grows with height: a rect 100 units tall takes 0.5 s.
            var time = max_height / speed;
            var end_time = GetTime() + time;
            while (GetTime() <= end_time) {
                var height = Mathf.Lerp(max_height, 0, 1f - (end_time - GetTime()) / time);
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                yield return null;
            }
            // Restores the full height once the collapse ends, just before the object is
            // deactivated, so it is full size if shown again.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, max_height);
        }

        private float GetTime()
        {
            return UnscaledTime ? Time.unscaledTime : Time.time;
        }
    }
}
