using UnityEngine;

namespace Boomtown
{
	public class ThreatSensor : Sensor
	{
		[SerializeField]
		private CharacterSpawn m_agentSpawn;

		[SerializeField]
		private ThreatLevel m_minThreatLevel;

		private AIController m_agent;

		private void Awake()
		{
			m_agentSpawn.OnSpawn += AgentSpawned;
		}

		private void OnDestroy()
		{
			m_agentSpawn.OnSpawn -= AgentSpawned;
			if (m_agent != null)
			{
				m_agent.OnThreatDetected -= ThreatDetected;
			}
		}

		/// <summary>
		/// The listener is attached when the agent spawns, and moved from an agent spawned before.
		/// Threats at or above the minimum level in enum order fire the sensor.
		/// </summary>
		private void AgentSpawned(Character character)
		{
			if (m_agent != null)
			{
				m_agent.OnThreatDetected -= ThreatDetected;
			}
			m_agent = character.AIController;
			m_agent.OnThreatDetected += ThreatDetected;
		}

		private void ThreatDetected(Character threat, ThreatLevel level)
		{
			if (level >= m_minThreatLevel)
			{
				Trigger();
			}
		}
	}
}
