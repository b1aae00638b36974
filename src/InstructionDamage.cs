/*
 * Deals a fixed damage and impulse to the flagged controlled players and to every character
 * collected from the listed spawns, tagged as Programmer damage.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Boomtown
{
    public class InstructionDamage : Instruction
    {
        [SerializeField]
        private int m_damage;
        [SerializeField]
        private Vector3 m_impulse;
        [SerializeField]
        private bool[] m_players = new bool[Game.MaxPlayerControllers];
        [SerializeField]
        private List<CharacterSpawn> m_otherTargetSpawns = new List<CharacterSpawn>();
        /// <summary>
        /// Grows as the listed spawns fire. Nothing here removes entries, so characters stay
        /// targeted after death.
        /// </summary>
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
            // players[i] looks up key i, so the controlled players must be keyed 0 to Count-1 and
            // the flag array must be at least Count long.
            for (int i = 0; i < players.Count; i++)
            {
                if (m_players[i])
                {
                    players[i].GetCharacter().ApplyDamage(m_damage, m_impulse, null, DamageType.Programmer, 0);
                }
            }

            foreach (Character target in m_otherTargets)
            {
                target.ApplyDamage(m_damage, m_impulse, null, DamageType.Programmer, 0);
            }
        }
    }
}
