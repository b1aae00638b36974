/*
 * Passes one spawned character's worst threat and its level on to another, so the second reacts as
 * if alerted locally.
 */
using UnityEngine;
namespace Boomtown
{
    public class InstructionAlertOther : Instruction
    {
        [SerializeField]
        private CharacterSpawn m_alerterSpawn;
        [SerializeField]
        private CharacterSpawn m_otherSpawn;
        private Character m_alerter;
        private Character m_other;
        private bool m_executed;
        private void Awake()
        {
            // Both references come from spawn events, and a later spawn replaces the stored
            // character.
            m_alerterSpawn.OnSpawn += (Character alerter) =>
            {
                m_alerter = alerter;
            };
            m_otherSpawn.OnSpawn += (Character other) =>
            {
                m_other = other;
            };
        }
        /// <summary>
        /// Does nothing until both spawned, alive and AI-controlled; then the other reacts to the
        /// alerter's worst threat.
        /// </summary>
        public override void Execute()
        {
            if (m_other == null || m_other.IsDead || m_alerter == null || m_alerter.IsDead || m_alerter.AIController == null || m_other.AIController == null)
                return;

            // Threat and level are read from the alerter when this runs and passed on unchanged.
            Character threat = m_alerter.AIController.Threat.GetWorstThreat();
            ThreatLevel threatLevel = m_alerter.AIController.Threat.GetWorstThreatLevel();
            m_other.AIController.OnLocalAlerted(threat, threatLevel);
        }
    }
}
