/*
 * Locks dependent objectives until every required objective is complete, and fails as soon as any
 * tracked target reaches the escape zone. Start locks the dependents, collects targets as they
 * spawn and hands the target list to the escape zone. HasFailed unlocks the dependents once and
 * then checks the zone's escape count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Boomtown
{
    public class FailConditionTargetEscaped : FailCondition
    {
        [SerializeField]
        private List<Objective> m_objectives;
        [SerializeField]
        private EscapeZone m_escapeZone;
        [SerializeField]
        private Objective[] m_dependents;
        [SerializeField]
        private List<CharacterSpawn> m_targetSpawns = new List<CharacterSpawn>();
        private List<Character> m_targets = new List<Character>();
        private bool m_dependentsUnlocked;
        private void Awake()
        {
        }
        private void Start()
        {
            // Disable dependent objectives
            foreach (Objective objective in m_dependents)
            {
                objective.Lock();
            }
            foreach (CharacterSpawn targetSpawn in m_targetSpawns)
            {
                // Targets are appended to this same list object whenever their spawns fire, and
                // this list is what AddEscapees receives below.
                targetSpawn.OnSpawn += (Character target) =>
                {
                    m_targets.Add(target);
                };
            }

            m_escapeZone.AddEscapees(m_targets);
        }
        public override bool HasFailed()
        {
            // Dependents unlock once, when every required objective is complete.
            if (!m_dependentsUnlocked && m_objectives.All(objective => objective.IsComplete()))
            {
                UnlockDependents();
                m_dependentsUnlocked = true;
            }
            // The escape check still runs after the dependents unlock, and a single escapee is
            // enough to fail.
            if (m_escapeZone.EscapedCount > 0)
            {
                return true;
            }
            return false;
        }
        private void UnlockDependents()
        {
            foreach (Objective objective in m_dependents)
            {
                objective.Unlock();
            }
        }
    }
}
