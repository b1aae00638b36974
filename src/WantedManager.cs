/*
 * Registers itself as Game.UI.WantedManager. Each frame outside the pre-game and ended states, it
 * shows a wanted widget with an alert sting the first time a living player's global threat reaches
 * Fatal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public class WantedManager : MonoBehaviour
    {
        [SerializeField] WantedWidget m_template;

        /// <summary>
        /// Players already announced. The list is never cleared here, so each player is announced
        /// at most once for this object's lifetime, even if their threat drops and rises again.
        /// </summary>
        List<Character> m_wanted = new List<Character>();

        void Awake()
        {
            Game.UI.WantedManager = this;
            m_template.gameObject.SetActive(false);
        }

        void Update()
        {
            if (Game.IsPreGame || Game.IsGameEnded)
                return;
            
            foreach (var player in Game.PlayerInput.GetPlayers())
            {
                if (!player.IsDead && !m_wanted.Contains(player) && Threat.GetGlobalThreatLevel(player) == ThreatLevel.Fatal)
                {
                    Show(player);
                    m_wanted.Add(player);
                }
            }
        }

        public void Show(Character wanted)
        {
            var widget = Instantiate(m_template, this.transform);
            widget.Init(wanted);
            widget.gameObject.SetActive(true);
            widget.Play();

            Game.Music.PlaySting(GameMusicController.Stinger.Alert);
        }
    }
}
