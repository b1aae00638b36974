// Stand-in for UIWidgets' Progressbar: Value out of Max; Animate steps Value by AnimateDelta each frame.
using System.Collections;
using UnityEngine;

namespace UIWidgets
{
    public class Progressbar : MonoBehaviour
    {
        public int Max = 100;
        [SerializeField] int _value;
        /// <summary>How much Value moves per frame while animating.</summary>
        public int AnimateDelta = 1;
        Coroutine animation;
        int target;

        public int Value { get { return _value; } set { _value = value; Refresh(); } }
        public bool IsAnimationRun { get; private set; }

        /// <summary>Redraws the bar; there is nothing to draw here.</summary>
        public void Refresh() { }

        public void Animate() { Animate(Max); }

        /// <summary>Moves Value to target over frames; at once when the bar is not live.</summary>
        public void Animate(int target)
        {
            StopAnimation();
            if (!isActiveAndEnabled) { Value = target; return; }
            this.target = target;
            IsAnimationRun = true;
            animation = StartCoroutine(Animation());
        }

        public void StopAnimation()
        {
            if (animation != null) StopCoroutine(animation);
            animation = null;
            IsAnimationRun = false;
        }

        IEnumerator Animation()
        {
            int step = Mathf.Max(1, Mathf.Abs(AnimateDelta));
            while (Value != target)
            {
                Value = Value < target ? Mathf.Min(Value + step, target) : Mathf.Max(Value - step, target);
                yield return null;
            }
            IsAnimationRun = false;
            animation = null;
        }

        /// <summary>A bar hidden while animating jumps to the end.</summary>
        void OnDisable() { if (IsAnimationRun) { StopAnimation(); Value = target; } }
    }
}
