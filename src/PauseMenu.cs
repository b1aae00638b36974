/*
 * Pauses the running game while this menu is shown and restores it when the menu closes. Enable
 * records whether game time was already paused, then pauses time, player input and music, hides
 * the HUD and reveals the menu. Disable undoes each step, and both do nothing once the game has
 * ended.
 */
namespace Boomtown
{
    public class PauseMenu : InputHandler
    {
        private bool m_timeWasPaused;


        private void Awake()
        {
            Game.InputManager.Add(this);
            Game.UI.PauseMenu = this;
            m_paused = true;
        }

        public void Enable()
        {
            if (Game.IsGameEnded)
            {
                return;
            }

            // Time
            m_timeWasPaused = Game.Time.IsPaused();
            // Remembering the earlier state lets Disable leave time paused if it was already
            // paused before the menu opened.
            if (!m_timeWasPaused)
            {
                Game.Time.Pause();
            }
            // Input
            Game.PlayerInput.Pause();
            // UI
            Game.Instance.DisableHUD();
            // Music
            Game.Music.Pause();


            // The game systems are paused first, then this handler is switched to unpaused;
            // Disable does the reverse.
            Unpause();
            GetComponent<ScreenReveal>().Reveal();
        }

        public void Disable()
        {
            if (Game.IsGameEnded)
            {
                return;
            }
            // Time
            if (!m_timeWasPaused)
            {
                Game.Time.Unpause();
            }
            // Input
            Game.PlayerInput.Unpause();
            // UI
            Game.Instance.EnableHUD();
            // Music
            Game.Music.Unpause();

            Pause();
            GetComponent<ScreenReveal>().Hide();
        }

        public override void OnInputBack(InputManager.ButtonEvent buttonEvent)
        {
            // Only a press closes the menu.
            if (buttonEvent == InputManager.ButtonEvent.Press)
            {
                Disable();
            }
        }
    }
}
