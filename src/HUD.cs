/*
 * Holds the mission HUD's canvas group and its modal prompt, registers itself in Game.UI in Awake,
 * and starts fully transparent. Fades run through the game timer over one second, while the
 * instant variants set alpha directly. The mission buttons forward to the game's reload and abort
 * calls.
 */
using UnityEngine;
using UIWidgets;

namespace Boomtown {
	//--------------------------------------------------------------------------------------------------
	public class HUD : MonoBehaviour {
		//--------------------------------------------------------------------------------------------------
		[SerializeField]
		CanvasGroup m_canvasGroup;

		[SerializeField]
		Dialog m_modalPrompt;

		public Dialog ModalPrompt
		{
			get
			{
				return m_modalPrompt;
			}
		}

		const float m_fadeInTime = 1.0f;
		const float m_fadeOutTime = 1.0f;

		//--------------------------------------------------------------------------------------------------
		void Awake()
		{
			Game.UI.HUD = this;
			m_canvasGroup.alpha = 0.0f;
		}

		//--------------------------------------------------------------------------------------------------
		public void FadeIn()
		{
			// Each tick sets alpha to elapsed over the fade time, so 0.25 seconds gives an alpha
			// of 0.25. The completion callback pins alpha at exactly 1 whatever the last tick
			// produced.
			Game.Time.SetTimer( m_fadeInTime,
				() => { m_canvasGroup.alpha = 1.0f; },
				elapsed => { m_canvasGroup.alpha = Mathf.Lerp( 0.0f, 1.0f, elapsed / m_fadeInTime ); },
				false
			);
		}

		//--------------------------------------------------------------------------------------------------
		public void FadeOut()
		{
			// Mirrors FadeIn: alpha falls from 1 to 0 by elapsed over the fade time, and the
			// completion callback ends at exactly 0.
			Game.Time.SetTimer( m_fadeOutTime,
				() => { m_canvasGroup.alpha = 0.0f; },
				elapsed => { m_canvasGroup.alpha = Mathf.Lerp( 1.0f, 0.0f, elapsed / m_fadeOutTime ); },
				false
			);
		}

		//--------------------------------------------------------------------------------------------------
		public void InstantIn()
		{
			m_canvasGroup.alpha = 1.0f;
		}

		//--------------------------------------------------------------------------------------------------
		public void InstantOut()
		{
			m_canvasGroup.alpha = 0.0f;
		}

		//--------------------------------------------------------------------------------------------------
		public void RestartMission()
		{
			Game.Instance.Reload();
		}

        //--------------------------------------------------------------------------------------------------
        public void QuitMission()
        {
            Game.Instance.AbortMission();
        }
    }
}
