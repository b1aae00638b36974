/*
 * Base component for a level module. It registers itself with the game in Awake and exposes
 * read-only flags for manual start time, manual camera, line of sight off at start, manual HUD
 * fade-in, fade-in delay and inaudible gunshots. Subclasses such as Tutorial set the protected
 * fields; the properties only read them.
 */
using Pathfinding.RVO;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
	public class Module : MonoBehaviour
	{
		public bool ManualStartTime => m_manualStartTime;
		public bool ManualCamera => m_manualCamera;
		public bool LOSStartOff => m_losStartOff;
		public bool ManualHUDFadeIn => m_manualHUDFadeIn;
		public float FadeInDelay => m_fadeInDelay;
		public bool InaudibleGunshots => m_inaudibleGunshots;

		protected bool m_manualStartTime = false;
		protected bool m_manualCamera = false;
		protected bool m_losStartOff = false;
		protected bool m_manualHUDFadeIn = false;
		protected float m_fadeInDelay = 0f;
		protected bool m_inaudibleGunshots = false;

		/// <summary>
		/// Subclass overrides must call base.Awake, or the module is never assigned to the game.
		/// </summary>
		protected virtual void Awake()
		{
			Game.Instance.AssignModule(this);
		}
	}
}
