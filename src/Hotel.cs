/*
 * Hotel area that remembers the character spawned by m_madameSpawn. On capture it hands that
 * character to the player, adding it to player input and switching its controller to player
 * control, provided it has spawned and is still alive.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Securing the hotel gives the players control of Madame
    /// </summary>
    public class Hotel : Area
    {
        [SerializeField]
        private CharacterSpawn m_madameSpawn;

        private Character m_madame;
        
        /// <summary>
        /// The spawn callback is subscribed in Awake. If the spawn never fires, m_madame stays null
        /// and the capture only unlocks doors.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_madameSpawn.OnSpawn += (madam) =>
            {
                m_madame = madam;
            };
        }

        public override string GetNameString()
        {
            return "Hotel";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Hotel</b> to gain Madame's confidence";
        }

        public override string GetBonusString()
        {
            return "gained control of Madame";
        }

        public override string GetShortBonusString()
        {
            return "Madame Control Gained";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            if (m_madame != null && !m_madame.IsDead)
            {
                // Give control to player
                Game.PlayerInput.AddCharacter(m_madame, true);

                m_madame.Controller.SetPlayer();
            }
        }
    }
}
