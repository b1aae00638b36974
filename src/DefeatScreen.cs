/*
 * Registers itself with the UI on Awake so the defeat screen can be faded in with the defeat sting
 * when asked.
 */
using UnityEngine;

namespace Boomtown
{
    public class DefeatScreen : MonoBehaviour
    {
        [SerializeField] private ScreenReveal m_reveal;

        private void Awake()
        {
            Game.UI.DefeatScreen = this;
        }
        public void TransitionIn()
        {
            m_reveal.Reveal();
            Game.Music.PlaySting(GameMusicController.Stinger.Defeat, true, 0f);
        }
    }
}
