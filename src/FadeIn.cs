/*
 * Covers the screen with an image from Awake. When OnGameReady runs, it fades the image out over
 * two real-time seconds, first waiting for the mission's fade-in delay unless the intro is
 * skipped, no mission module exists, or the delay is not positive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
	//--------------------------------------------------------------------------------------------------
	public class FadeIn : MonoBehaviour {
		private Image m_image;

		//--------------------------------------------------------------------------------------------------
		void Awake()
	    {
			m_image = GetComponent<Image>();
			m_image.enabled = true;
		}

		//--------------------------------------------------------------------------------------------------
		void OnGameReady()
		{
			if ( !Tutorial.SkipIntro && Game.Instance.MissionModule != null && Game.Instance.MissionModule.FadeInDelay > 0.0f )
			{
				Game.Time.SetTimer( Game.Instance.MissionModule.FadeInDelay,
					() => { Fade(); },
					null,
					false );
			}
			else
			{
				Fade();
			}
		}

		//--------------------------------------------------------------------------------------------------
		void Fade()
		{
			m_image.CrossFadeAlpha( 0.0f, 2.0f, true );
		}
	}
}
