/*
 * Acts as the in-game help overlay. Enable pauses game time, player input, music and the HUD,
 * reveals the panel and unpauses this input handler; Disable, or a press of the back button,
 * undoes the same steps. On Awake it registers with the input manager and as Game.UI.HelpScreen,
 * and it also swaps in per-character help text sent by hover hotspots.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class HelpScreen : InputHandler
    {
        [SerializeField]
        private ScreenReveal m_reveal;
        [SerializeField]
        private TMPro.TMP_Text m_characterHelpText;
        [SerializeField]
        private string m_defaultCharacterHelpString;
        [SerializeField]
        private HelpButtonFlash m_buttonFlash;
        /// <summary>
        /// Records whether game time was already paused when help opened, so Disable only unpauses
        /// time it paused itself; e.g. opening help from an already paused game leaves time paused
        /// on close.
        /// </summary>
        private bool m_timeWasPaused;

        void Awake()
        {
            Game.InputManager.Add(this);
            Game.UI.HelpScreen = this;
            // The handler starts paused; Enable unpauses it and Disable pauses it again.
            m_paused = true;
            m_characterHelpText.text = m_defaultCharacterHelpString;
        }

        public void Enable()
        {
            // Enable and Disable both do nothing once the game has ended.
            if (Game.IsGameEnded)
            {
                return;
            }

            m_timeWasPaused = Game.Time.IsPaused();
            if (!m_timeWasPaused)
            {
                Game.Time.Pause();
            }
            Game.PlayerInput.Pause();
            Game.Instance.DisableHUD();
            Game.Music.Pause();
            m_reveal.Reveal();
            Unpause();
            Game.SFX.PlayHelp();
            m_buttonFlash.Disable();
        }

        public void Disable()
        {
            if (Game.IsGameEnded)
            {
                return;
            }

            if (!m_timeWasPaused)
            {
                Game.Time.Unpause();
            }
            Game.PlayerInput.Unpause();
            Game.Instance.EnableHUD();
            Game.Music.Unpause();
            m_reveal.Hide();
            Pause();
            Game.SFX.PlaySlide();
        }

        public override void OnInputBack(InputManager.ButtonEvent buttonEvent)
        {
            if (buttonEvent == InputManager.ButtonEvent.Press)
            {
                Disable();
            }
        }

        public void ManualPrompt()
        {
            Game.Instance.ShowYesNoPrompt("Full Instructions", "The instruction manual opens in the default web browser.\nWould you like to proceed?", () => 
            {
                Game.OpenManual();
                return true;
            }, () => 
            {
                return true;
            });
        }

        public void ShowCharacterHelp(string text)
        {
            // Alpha is snapped to zero and faded back to one over a quarter second with time scale
            // ignored, so each text change fades in even while Time.timeScale is zero.
            m_characterHelpText.canvasRenderer.SetAlpha(0);
            m_characterHelpText.CrossFadeAlpha(1, 0.25f, true);
            m_characterHelpText.text = text;
        }
        
        public void HideCharacterHelp()
        {
            m_characterHelpText.canvasRenderer.SetAlpha(0);
            m_characterHelpText.CrossFadeAlpha(1, 0.25f, true);
            m_characterHelpText.text = m_defaultCharacterHelpString;
        }
    }
}
