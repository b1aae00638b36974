using UnityEngine;
using System;

using Random = UnityEngine.Random;

namespace Boomtown
{
	public class ObjectiveLive : Objective
	{
		private Character m_vip;

		[SerializeField]
		private CharacterSpawn m_vipSpawn;

		// This is used in the event that the TARGET is one of our own characters
		// instead of a CharacterSpawn.  The objective does not say you must keep
		// the player alive.  In that case, this should be left unfilled.
		[SerializeField]
		private PlayerSpawn m_playerSpawn;

		/// <summary>
		/// With no VIP spawn set, the VIP is the controlled player whose number is m_number. For
		/// example, number 1 is index 0.
		/// </summary>
		private void OnGameReady()
		{
			if (m_vipSpawn != null)
			{
				m_vipSpawn.OnSpawn += delegate(Character vip)
				{
					m_vip = vip;
				};
			}
			else
			{
				m_vip = Game.PlayerInput.GetControlled()[m_playerSpawn.m_number-1].GetCharacter();
			}
		}

		public override string UpdatedText
		{
			get 
			{
				return m_vip == null ? string.Empty : m_vip.m_name.First + " has " + m_vip.GetHealth() + " HP";
			}
		}

		/// <summary>
		/// The objective is complete while the VIP lives. Once the VIP dies it fails.
		/// </summary>
		public override bool UpdateComplete()
		{
			return m_vip != null && !m_vip.IsDead; 
		}

		public override bool UpdateFailed()
		{
			return m_vip != null && m_vip.IsDead;
		}
	}
}
