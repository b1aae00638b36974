/*
 * A trigger sensor that fires when the character from the configured spawn enters its collider,
 * unless the sensor is disabled.
 */
using UnityEngine;

namespace Boomtown
{
	[RequireComponent( typeof( Rigidbody ) )]
	public class AreaSensor : Sensor
	{
		[SerializeField]
		private CharacterSpawn m_targetSpawn;

		private Character m_target;

		private void Awake()
		{
			m_targetSpawn.OnSpawn += delegate(Character target)
			{
				m_target = target;
			};
		}

		private void OnTriggerEnter(Collider other)
		{
			if (m_disabled)
			{
				return;
			}

			Character character = other.GetComponent<Character>();
			// Only the latest character from m_targetSpawn counts. Before that spawn fires,
			// m_target is null, and the non-null check means nothing can trigger.
			if (character != null && character == m_target)
			{
				Trigger();
			}
		}
	}
}
