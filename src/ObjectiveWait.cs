/*
 * A countdown objective that completes once m_time reaches zero. The text shows the remaining
 * time.
 */
using UnityEngine;
using System;

using Random = UnityEngine.Random;

namespace Boomtown
{
	public class ObjectiveWait : Objective
	{
		[SerializeField]
		private float m_time;

		protected override void Update()
		{
			base.Update();

			// The countdown pauses while the objective is locked and is clamped at zero, so the
			// text never shows negative time.
			if ( !IsLocked() && m_time > 0f )
			{
				m_time -= Time.deltaTime;
				if (m_time < 0f)
				{
					m_time = 0f;
				}
			}
		}

		public override string UpdatedText
		{
			get 
			{
				return TimeManager.ConvertTimeToString( m_time ) + " remaining";
			}
		}

		public override bool UpdateComplete()
		{
			return m_time <= 0f;
		}
	}
}
