/*
 * Base component for input receivers. InputManager holds a set of these and, each frame for every
 * unpaused one, writes the mouse, UI and modifier properties and calls the hooks that apply.
 * Subclasses override only the hooks they need; the rest do nothing. Changes to m_paused are
 * deferred to the end of the frame by a coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Used with the InputManager to broadcast input events. Unity expects
    /// virtual axes to be defined within Project Settings -> Input
    /// </summary>
    public abstract class InputHandler : MonoBehaviour
    {
        // Pause status
        public bool m_paused { get; protected set; }
        public void Pause()
        {
            // Uses StartCoroutine, so the component's GameObject must be active for the pause flag
            // to change.
            StartCoroutine(SetPauseNextFrame(true));
        }

        public void Unpause()
        {
            StartCoroutine(SetPauseNextFrame(false));
        }

        /// <summary>
        /// Hack to get around issue where ending pause can interfere with trying to press pause again
        /// </summary>
        IEnumerator SetPauseNextFrame(bool pause)
        {           
            // Waiting for the end of the frame lets this frame's input broadcast finish with the
            // old value; the new value applies from the next frame's broadcast.
            yield return new WaitForEndOfFrame();
            m_paused = pause;
        }

        // Checks
        public Vector3 m_worldMousePosition { get; set; }
        /// <summary>
        /// InputManager writes these after OnInputMove and OnInputMouseMove but before the scroll
        /// and button hooks, so inside the first two they still hold the previous frame's values.
        /// </summary>
        public Vector2 m_screenMousePosition { get; set; }

        /// <summary>
        /// m_isMouseOverUI is current in button hooks, but the three modifier flags are written
        /// after the Primary, Secondary and Tertiary hooks, so those hooks see last frame's
        /// modifiers.
        /// </summary>
        public bool m_isMouseOverUI { get; set; }
        public bool m_isShiftHeld { get; set; }
        public bool m_isAltHeld { get; set; }
        public bool m_isControlHeld { get; set; }

        /// <summary>
        /// Overridable input hooks
        /// </summary>
        public virtual void OnInputMove(Vector2 direction)
        {
        }

        /// <summary>
        /// Receives the mouse axis deltas, and is called only when their squared length exceeds
        /// 1e-05.
        /// </summary>
        public virtual void OnInputMouseMove(Vector2 direction)
        {
        }

        public virtual void OnInputPrimary(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputSecondary(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputTertiary(InputManager.ButtonEvent buttonEvent)
        {
        }

        /// <summary>
        /// Called only on frames with non-zero scroll.
        /// </summary>
        public virtual void OnInputScroll(float scroll)
        {
        }

        public virtual void OnInputCancel(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputConfirm(InputManager.ButtonEvent buttonEvent)
        {
        }
        
        public virtual void OnInputBack(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputHelp(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputFreeze(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputLook(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputShowFOV(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputDraw(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputHolster(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputReload(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputStop(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputDive(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputOne(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputTwo(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputThree(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputFour(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputFive(InputManager.ButtonEvent buttonEvent)
        {
        }

        public virtual void OnInputZero(InputManager.ButtonEvent buttonEvent)
        {
        }
    }
}
