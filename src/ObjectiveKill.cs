/*
 * A kill objective over the characters from the configured spawns. OnGameReady sets the required
 * kills to the number of spawn slots and subscribes to them. Each spawned target is tracked,
 * counted when it dies, and lowers the requirement if bribed. Completion needs every tracked
 * target to be gone, dead or bribed; any tracked target escaping fails it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Random = UnityEngine.Random;

namespace Boomtown
{
	public class ObjectiveKill : Objective
	{
		private List<Character> m_targets = new List<Character> ();

		[SerializeField]
		private CharacterSpawn[] m_targetSpawns;

		private int m_killCount;
		private int m_killsRequired;

		private void OnGameReady()
		{
			// Counts array slots, including any null entries.
			m_killsRequired = m_targetSpawns.Count();
			m_killCount = 0;

			foreach ( CharacterSpawn spawn in m_targetSpawns )
			{
				spawn.OnSpawn += TargetSpawned;
			}
		}

		public override string UpdatedText
		{
			get 
			{
				return m_killCount + " out of " + m_killsRequired + " killed";
			}
		}

		private void TargetSpawned(Character target)
		{
			m_targets.Add( target );
			target.OnDeath += TargetDied;

			if (target.AIController != null)
			{
				target.AIController.OnBribed += TargetBribed;
			}
		}

		private void TargetDied()
		{
			// Counts death events, and this count drives only the progress text.
			++m_killCount;
		}

		private void TargetBribed()
		{
			// Example: with 3 spawns and one target bribed, the text reads "x out of 2 killed".
			--m_killsRequired;
		}

		public override bool UpdateComplete()
		{
			// The list stays empty until targets spawn, so the Count check stops the objective
			// from completing before any target exists.
			return m_targets != null && m_targets.Count > 0 && m_targets.All(target => (target == null || target.IsDead || (target.AIController != null && target.AIController.IsBribed) )); 
		}

		public override bool UpdateFailed()
		{
			// Fails as soon as any tracked target has escaped.
			return m_targets != null && m_targets.Count > 0 && m_targets.Any(target => target.HasEscaped);
		}
	}
}
