/*
 * Plain class that broadcasts input: Init supplies the EventSystem, Add and Remove maintain the
 * InputHandler set, and Update does one frame's work. Update reads the axes, mouse and buttons,
 * optionally smooths movement, then walks each unpaused handler, writing shared mouse and modifier
 * state into it and calling the matching hooks with Press, Held or Release. Button presses and
 * holds are withheld while the pointer is over UI; releases and key events are not. Nothing is
 * sent once the game has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Boomtown
{
    /// <summary>
    /// Manager which handles input broadcasts
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// Animation/Button events
        /// </summary>
        [System.Serializable]
        public enum ButtonEvent
        {
            // Null
            Invalid = 0,

            // Button events
            Press,
            /// <summary>
            /// Held goes out on frames after the press while the button stays down; the press frame
            /// sends Press only, and Release follows on the frame it comes up.
            /// </summary>
            Held,
            Release,

            // Marks size of enum
            Count,
        }

        /// <summary>
        /// Init must run before the first Update, which reads this to test whether the pointer is
        /// over UI.
        /// </summary>
        private EventSystem m_eventSystem;
        /// <summary>
        /// A set, so adding a handler twice has no effect and visit order is not defined. Adding or
        /// removing from inside a hook during Update changes the set mid-foreach, which HashSet
        /// rejects with an exception.
        /// </summary>
        private HashSet<InputHandler> m_inputHandlers = new HashSet<InputHandler>();

        /// <summary>
        /// Movement vector from the previous Update; SmoothDamp starts from it, and it is stored
        /// whether or not smoothing is on.
        /// </summary>
        private Vector2 m_lastInput;
        /// <summary>
        /// Rate of change that SmoothDamp carries by ref from one frame to the next.
        /// </summary>
        private Vector2 m_currentInputVelocity;

        /// <summary>
        /// With smoothing on, movement eases toward the raw axes over about 3/24 = 0.125 s, and its
        /// rate of change is capped at 10 units per second.
        /// </summary>
        private bool m_smoothInput = true;
        private float m_maxInputSpeed = 10.0f;
        private float m_smoothTime = (3.0f / 24.0f);

        public void Init(UnityEngine.EventSystems.EventSystem eventSystem)
        {
            m_eventSystem = eventSystem;
        }

        /// <summary>
        /// Broadcast update. Every InputHandler is added to the broadcast
        /// </summary>
        public void Update()
        {
            // After the game ends nothing is sent and the smoothing state stays at its last
            // values.
            if(Game.IsGameEnded)
            {
                return;
            }

            // Handle movement input
            var lastInput = m_smoothInput ? GetSmoothedInput() : 
                new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

            m_lastInput = lastInput;

            // Handle mouse cursor move specially
            var mouseScreen = new Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
            // mouseScreen converts to a Vector3 with z = 0, so the world point lies on the
            // camera's own plane; Camera.main must exist.
            var mouseWorld = UnityEngine.Camera.main.ScreenToWorldPoint(mouseScreen);

            // Mouse input
            var mouseAxes = new Vector2(Input.GetAxis("Mouse X"), 
                Input.GetAxis("Mouse Y"));
            var scroller = Input.GetAxis("Mouse ScrollWheel");

            // Process if mouse over a UI.
            var isMouseOverUI = m_eventSystem.IsPointerOverGameObject();

            // Special case. Don't use GetAxis for this 
            var isShiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            var isAltHeld = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            var isControlHeld = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    
            // Save time allocating these
            var primaryPressed = Input.GetButtonDown("Primary");
            var primaryHold = Input.GetButton("Primary");
            var primaryRelease = Input.GetButtonUp("Primary");
            var secondaryPressed = Input.GetButtonDown("Secondary");
            var secondaryHold = Input.GetButton("Secondary");
            var secondaryRelease = Input.GetButtonUp("Secondary");
            var tertiaryPressed = Input.GetButtonDown("Tertiary");
            var tertiaryHold = Input.GetButton("Tertiary");
            var tertiaryRelease = Input.GetButtonUp("Tertiary");

            var confirmPressed = Input.GetButtonDown("Confirm");
            var cancelPressed = Input.GetButtonDown("Cancel");

            // Send broadcast events
            foreach (var handler in m_inputHandlers)
            {
                // Ignore if paused
                if (handler.m_paused)
                {
                    // A paused handler is skipped whole: no hooks, and its mouse, UI and modifier
                    // properties stop updating until it unpauses.
                    continue;
                }

                // Always update these first
                if (lastInput.SqrMagnitude() > 1e-05f)
                {
                    // A squared length above 1e-05 means a length above about 0.0032; with
                    // smoothing the vector decays after the keys are released, so OnInputMove
                    // keeps firing with shrinking values until it drops under that.
                    handler.OnInputMove(lastInput);
                }

                if (mouseAxes.SqrMagnitude() > 1e-05f)
                {
                    handler.OnInputMouseMove(mouseAxes);
                }

                handler.m_screenMousePosition = mouseScreen;
                handler.m_worldMousePosition = mouseWorld;

                // Handle scrolls
                if (Mathf.Abs(scroller) > float.Epsilon)
                {
                    handler.OnInputScroll(scroller);
                }

                // Written before the UI gate below, so every hook this frame reads the current
                // value.
                handler.m_isMouseOverUI = isMouseOverUI;
                if (!isMouseOverUI)
                {
                    // GetButton is also true on the press frame, so the else-if keeps Press and
                    // Held from both firing; a click that starts over UI sends neither.
                    if (primaryPressed)
                    {
                        handler.OnInputPrimary(ButtonEvent.Press);
                    }
                    else if (primaryHold)
                    {
                        handler.OnInputPrimary(ButtonEvent.Held);
                    }

                    if (secondaryPressed)
                    {
                        handler.OnInputSecondary(ButtonEvent.Press);
                    }
                    else if (secondaryHold)
                    {
                        handler.OnInputSecondary(ButtonEvent.Held);
                    }

                    if (tertiaryPressed)
                    {
                        handler.OnInputTertiary(ButtonEvent.Press);
                    }
                    else if (tertiaryHold)
                    {
                        handler.OnInputTertiary(ButtonEvent.Held);
                    }
                }

                // Disregard mouse over UI for releases
                if (primaryRelease)
                {
                    // Releases bypass the UI gate, so a press begun in the world and released over
                    // UI still delivers Release, and a press begun over UI yields a Release with
                    // no Press before it.
                    handler.OnInputPrimary(ButtonEvent.Release);
                }

                if (secondaryRelease)
                {
                    handler.OnInputSecondary(ButtonEvent.Release);
                }

                if (tertiaryRelease)
                {
                    handler.OnInputTertiary(ButtonEvent.Release);
                }
			
                // Written after the Primary, Secondary and Tertiary hooks, so those hooks read
                // last frame's modifier state while the hooks below read this frame's.
                handler.m_isShiftHeld = isShiftHeld;
                handler.m_isAltHeld = isAltHeld;
                handler.m_isControlHeld = isControlHeld;

                // Handle menu selection
                if (confirmPressed)
                {
                    // Confirm and Cancel send Press only and are not blocked by the UI test.
                    handler.OnInputConfirm(ButtonEvent.Press);
                }

                if (cancelPressed)
                {
                    handler.OnInputCancel(ButtonEvent.Press);
                }

                // Key hooks from here on query Input directly and are not gated by UI; GetKeyDown
                // wins over GetKeyUp if both occur in one frame, and apart from Look and ShowFOV
                // no Held is sent.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    handler.OnInputBack(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Escape))
                {
                    handler.OnInputBack(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.F1))
                {
                    handler.OnInputHelp(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.F1))
                {
                    handler.OnInputHelp(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    handler.OnInputFreeze(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Space))
                {
                    handler.OnInputFreeze(ButtonEvent.Release);
                }

                // Only left Shift drives Look, while m_isShiftHeld counts either Shift. The GetKey
                // branch sends Held every frame after the press; GetKey is false on the release
                // frame, so the last branch is still reached.
                if (Input.GetKeyDown(KeyCode.LeftShift))
                {
                    handler.OnInputLook(ButtonEvent.Press);
                }
                else if (Input.GetKey(KeyCode.LeftShift))
                {
                    handler.OnInputLook(ButtonEvent.Held);
                }
                else if (Input.GetKeyUp(KeyCode.LeftShift))
                {
                    handler.OnInputLook(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    handler.OnInputShowFOV(ButtonEvent.Press);
                }
                else if (Input.GetKey(KeyCode.Tab))
                {
                    handler.OnInputShowFOV(ButtonEvent.Held);
                }
                else if (Input.GetKeyUp(KeyCode.Tab))
                {
                    handler.OnInputShowFOV(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.C))
                {
                    handler.OnInputDraw(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.C))
                {
                    handler.OnInputDraw(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.V))
                {
                    handler.OnInputHolster(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.V))
                {
                    handler.OnInputHolster(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.R))
                {
                    handler.OnInputReload(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.R))
                {
                    handler.OnInputReload(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.F))
                {
                    handler.OnInputStop(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.F))
                {
                    handler.OnInputStop(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Q))
                {
                    handler.OnInputDive(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Q))
                {
                    handler.OnInputDive(ButtonEvent.Release);
                }

                // Number hooks use the top-row Alpha keys, not the keypad, and send Press and
                // Release only.
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    handler.OnInputOne(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Alpha1))
                {
                    handler.OnInputOne(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    handler.OnInputTwo(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Alpha2))
                {
                    handler.OnInputTwo(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    handler.OnInputThree(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Alpha3))
                {
                    handler.OnInputThree(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    handler.OnInputFour(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Alpha4))
                {
                    handler.OnInputFour(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    handler.OnInputFive(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Alpha5))
                {
                    handler.OnInputFive(ButtonEvent.Release);
                }

                if (Input.GetKeyDown(KeyCode.Alpha0))
                {
                    handler.OnInputZero(ButtonEvent.Press);
                }
                else if (Input.GetKeyUp(KeyCode.Alpha0))
                {
                    handler.OnInputZero(ButtonEvent.Release);
                }
            }
        }

        /// <summary>
        /// SmoothDamp eases m_lastInput toward the raw axes; unscaled delta time keeps it moving
        /// when Time.timeScale is 0. With keys the raw target jumps between -1, 0 and 1 and the
        /// output glides toward it over about 0.125 s.
        /// </summary>
        private Vector2 GetSmoothedInput()
        {
            var targetDirection = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

            var lastInput = Vector2.SmoothDamp(m_lastInput, targetDirection, ref m_currentInputVelocity,
                                m_smoothTime, m_maxInputSpeed, UnityEngine.Time.unscaledDeltaTime);

            return lastInput;
        }

        /// <summary>
        /// Add an input handler
        /// </summary>
        /// <param name="newHandler"></param>
        public void Add(InputHandler newHandler)
        {
            // A handler stays in the broadcast until Remove is called for it.
            m_inputHandlers.Add(newHandler);
        }

        public void Remove(InputHandler oldHandler)
        {
            // Removing a handler that is not in the set does nothing.
            m_inputHandlers.Remove(oldHandler);
        }
    }
}
