/*
 * Gives a fixed sum to every character collected from the listed spawns, once per call, so
 * executing it again pays again.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Boomtown
{
    public class InstructionGiveMoney : Instruction
    {
        [SerializeField]
        private int m_money;
        [SerializeField]
        private List<CharacterSpawn> m_otherTargetSpawns = new List<CharacterSpawn>();
        private List<Character> m_otherTargets = new List<Character>();
        private void Awake()
        {
            foreach (CharacterSpawn targetSpawn in m_otherTargetSpawns)
            {
                // Only spawns that fire after Awake has subscribed are recorded.
                targetSpawn.OnSpawn += (Character target) =>
                {
                    m_otherTargets.Add(target);
                };
            }
        }
        public override void Execute()
        {
            foreach (Character target in m_otherTargets)
            {
                target.GiveMoney(m_money);
            }
        }
    }
}
