/*
 * Tracks a set of escapees from the configured spawns and completes when the escape zone's escaped
 * count equals the size of that set. With m_everyoneMustLive, any dead escapee fails the
 * objective. Otherwise, dead escapees are removed through death handlers, so the required count
 * shrinks. Awake subscribes to the spawns and hands the escapee list to the zone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Random = UnityEngine.Random;

namespace Boomtown
{
	public class ObjectiveEscapeEx : Objective
	{
		[SerializeField]
		private EscapeZone m_escapeZone;

		[SerializeField]
		private List<CharacterSpawn> m_escapeeSpawns;

		[SerializeField]
		private bool m_autoIncludePlayers = true;

		[SerializeField]
		private bool m_everyoneMustLive = true;

		private List<Character> m_escapees = new List<Character>();

		private void Awake()
		{
			foreach (CharacterSpawn spawn in m_escapeeSpawns)
			{
				spawn.OnSpawn += TargetSpawned;
			}

			// At this point the list is still empty; TargetSpawned fills it later as the spawns
			// fire.
			m_escapeZone.AddEscapees( m_escapees );
		}

		private void OnPlayerSpawned( Character player )
		{
			if (!m_autoIncludePlayers)
			{
				return;
			}

			m_escapees.Add(player);

			if (!m_everyoneMustLive)
			{
				player.OnDeath += delegate()
				{
					OnEscapeeDied(player);
				};
			}
		}

		private void TargetSpawned(Character target)
		{
			m_escapees.Add(target);

			// Death handlers are attached only when survival is optional. When everyone must live,
			// dead escapees stay in the list for UpdateFailed to find.
			if ( !m_everyoneMustLive )
			{
				target.OnDeath += delegate ()
				{
					OnEscapeeDied( target );
				};
			}
		}

		private void OnEscapeeDied( Character escapee )
		{
			m_escapees.Remove( escapee );
		}

		public override string UpdatedText
		{
			get
			{
				return m_escapeZone.EscapedCount + " out of " + m_escapees.Count + " members escaped";
			}
		}

		public override bool UpdateComplete()
		{
			// Example: with three escapees, one of whom dies while m_everyoneMustLive is false,
			// the list drops to two, and two escaped completes the objective.
			return m_escapees.Count > 0 && m_escapeZone.EscapedCount == m_escapees.Count;
		}

		public override bool UpdateFailed()
		{
			return m_everyoneMustLive && m_escapees.Any(escapee => escapee.IsDead);
		}
	}
}
