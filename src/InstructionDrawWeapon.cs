/*
 * Makes the flagged controlled players and every character collected from the listed spawns draw
 * their weapons.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Boomtown
{
    public class InstructionDrawWeapon : Instruction
    {
        [SerializeField]
        private bool[] m_players = new bool[Game.MaxPlayerControllers];
        [SerializeField]
        private List<CharacterSpawn> m_otherTargetSpawns = new List<CharacterSpawn>();
        private List<Character> m_otherTargets = new List<Character>();
        private void Awake()
        {
            foreach (CharacterSpawn targetSpawn in m_otherTargetSpawns)
            {
                targetSpawn.OnSpawn += (Character target) =>
                {
                    m_otherTargets.Add(target);
                };
            }
        }
        public override void Execute()
        {
            Dictionary<int, PlayerController> players = Game.PlayerInput.GetControlled();

            // players[i] is a dictionary lookup by key, so the keys must run 0 to Count-1. Flag i
            // picks the player with key i.
            for (int i = 0; i < players.Count; i++)
            {
                if (m_players[i])
                {
                    players[i].GetCharacter().DrawWeapon();
                }
            }

            // Characters appear here only after their spawn has fired.
            foreach (Character target in m_otherTargets)
            {
                target.DrawWeapon();
            }
        }
    }
}
