/*
 * Forces every character collected from the listed spawns to flee. Characters whose spawn has not
 * fired yet are left out.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Boomtown
{
    public class InstructionFlee : Instruction
    {
        [SerializeField]
        private List<CharacterSpawn> m_otherTargetSpawns = new List<CharacterSpawn>();
        private List<Character> m_otherTargets = new List<Character>();
        private void Awake()
        {
            foreach (CharacterSpawn targetSpawn in m_otherTargetSpawns)
            {
                // Each spawn event adds one entry, and nothing removes entries.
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
                target.AIController.ForceFlee();
            }
        }
    }
}
