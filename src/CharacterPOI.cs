/*
 * Drives an on-screen indicator for one character. Init binds the owner, tints the icon and arrow
 * with the friendly color for player controllers and the hostile color otherwise, and starts both
 * images invisible. The inherited per-frame update runs only while the owner exists and is alive,
 * and it takes its position from the owner's center. Flash pulses both images in and out, then
 * disables the indicator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
	//--------------------------------------------------------------------------------------------------
	public class CharacterPOI : POI
	{
		private CharacterController m_owner;
		private Coroutine m_flashRoutine;

		//--------------------------------------------------------------------------------------------------
		public void Init( CharacterController owner )
		{
			m_owner = owner;

			m_onScreen = false;
			m_offScreen = true;

			if ( owner is PlayerController )
			{
				m_offScreenIcon.color = SpriteRef.FriendlyUILightColor;
				m_arrow.color = SpriteRef.FriendlyUILightColor;
			}
			else
			{
				m_offScreenIcon.color = SpriteRef.HostileUILightColor;
				m_arrow.color = SpriteRef.HostileUILightColor;
			}

			// Alpha starts at zero, so the indicator stays hidden until Flash fades it in.
			m_offScreenIcon.canvasRenderer.SetAlpha( 0.0f );
			m_arrow.canvasRenderer.SetAlpha( 0.0f );
		}

		//--------------------------------------------------------------------------------------------------
		protected override void Update()
		{
			if ( m_owner == null || m_owner.IsDead )
			{ return; }

			base.Update();
		}

		//--------------------------------------------------------------------------------------------------
		protected override Vector3 GetOwnerWorldPosition()
		{
			return m_owner.GetCenter();
		}

		//--------------------------------------------------------------------------------------------------
		public void Flash( float period, int count )
		{
			// Restarting cancels any running pulse, so two routines never fight over the same
			// alpha.
			if ( m_flashRoutine != null )
			{ StopCoroutine( m_flashRoutine ); }

			m_flashRoutine = StartCoroutine( Flash_Internal( period, count ) );
		}

		//--------------------------------------------------------------------------------------------------
		private System.Collections.IEnumerator Flash_Internal( float period, int count )
		{
			// Each count is one full cycle of fade-in then fade-out, timed in real time so time
			// scale does not stretch it. For example, a period of 1.0 and a count of 3 take three
			// seconds before Disable runs. A count of zero or less disables at once.
			float halfPeriod = period * 0.5f;

			while ( count > 0 )
			{
				m_offScreenIcon.CrossFadeAlpha( 1.0f, halfPeriod, true );
				m_arrow.CrossFadeAlpha( 1.0f, halfPeriod, true );

				yield return new WaitForSecondsRealtime( halfPeriod );

				m_offScreenIcon.CrossFadeAlpha( 0.0f, halfPeriod, true );
				m_arrow.CrossFadeAlpha( 0.0f, halfPeriod, true );

				yield return new WaitForSecondsRealtime( halfPeriod );

				--count;
			}

			Disable();
		}
	}
}
