/*
 * Draws the rubber-band selection box. StartDrag records the origin and schedules a short delayed
 * fade-in. UpdateDrag enables the image on first use, sizes the box from the origin to the
 * pointer, and returns the screen-space rect. EndDrag disables and fades the image and cancels any
 * pending fade-in, so each drag must begin with StartDrag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
	//--------------------------------------------------------------------------------------------------
	[RequireComponent( typeof( Image ) )]
	[RequireComponent( typeof( RectTransform ) )]
	public class DragSelection : MonoBehaviour {
		RectTransform m_rectTransform;
		Image m_image;
		bool m_enabled;

		Vector2 m_origin;
		float m_dragSqrDistance;
		Coroutine m_dragDelay;

		[SerializeField]
		private CanvasScaler m_scaler;
		private Vector2 m_refResolution;

		//--------------------------------------------------------------------------------------------------
		void Awake()
		{
			m_image = GetComponent<Image>();
			m_rectTransform = GetComponent<RectTransform>();
			m_image.canvasRenderer.SetAlpha( 0.0f );

			// The reference resolution is cached once, so Transform never sees later changes to
			// the scaler.
			m_refResolution = m_scaler.referenceResolution;
		}

		//--------------------------------------------------------------------------------------------------
		public void StartDrag( Vector2 origin )
		{
			m_origin = origin;
			m_dragSqrDistance = 0.0f;

			// Because EndDrag stops this routine, a drag that ends within 0.07 real-time seconds
			// never fades the box in.
			m_dragDelay = StartCoroutine( ShowDrag( 0.07f ) );
		}

		//--------------------------------------------------------------------------------------------------
		private System.Collections.IEnumerator ShowDrag( float delay )
		{
			yield return new WaitForSecondsRealtime( delay );
			m_image.CrossFadeAlpha( 1.0f, 0.2f, true );
			m_dragDelay = null;
		}

		//--------------------------------------------------------------------------------------------------
		public Rect UpdateDrag( Vector2 destination )
		{
			if ( !m_enabled )
			{
				m_image.enabled = true;
				m_enabled = true;
			}

			var r = new Rect();
			// Min and max are taken per axis, so any drag direction yields a valid rect. For
			// example, origin (100,200) to (50,300) gives min (50,200) and max (100,300).
			r.min = new Vector2( Mathf.Min( m_origin.x, destination.x ), Mathf.Min( m_origin.y, destination.y ) );
			r.max = new Vector2( Mathf.Max( m_origin.x, destination.x ), Mathf.Max( m_origin.y, destination.y ) );

			m_rectTransform.offsetMin = Transform( r.min );
			m_rectTransform.offsetMax = Transform( r.max );

			m_dragSqrDistance = ( destination - m_origin ).sqrMagnitude;

			return r;
		}

		//--------------------------------------------------------------------------------------------------
		public void EndDrag()
		{
			m_image.enabled = false;
			m_enabled = false;

			m_image.CrossFadeAlpha( 0.0f, 0.1f, true );

			if ( m_dragDelay != null )
			{
				StopCoroutine( m_dragDelay );
				m_dragDelay = null;
			}
		}

		//--------------------------------------------------------------------------------------------------
		private Vector2 Transform( Vector2 position )
		{
			// Screen pixels are scaled by reference width over screen width, and height uses that
			// same ratio. With a 1920-pixel screen and a reference width of 1280, (960,540)
			// becomes (640,360).
			return position / Screen.width * m_refResolution.x;
		}
	}
}
