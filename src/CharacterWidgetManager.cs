/*
 * Creates one CharacterWidget per character controller as a child of this transform and destroys
 * it on unregister. It publishes itself to Game.UI in Awake so that other code can reach it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
	//--------------------------------------------------------------------------------------------------
	public class CharacterWidgetManager : MonoBehaviour {
		[SerializeField]
		CharacterWidget m_template;
		Dictionary<CharacterController, CharacterWidget> m_widgets = new Dictionary<CharacterController, CharacterWidget>();

		//--------------------------------------------------------------------------------------------------
		void Awake()
		{
			Game.UI.CharacterWidgetManager = this;
		}

		//--------------------------------------------------------------------------------------------------
		public void Register( CharacterController controller )
		{
		    // Registering the same controller twice is ignored, so each controller keeps a single
		    // widget.
		    if ( !m_widgets.ContainsKey( controller ) )
		    {
                CharacterWidget widget = Instantiate( m_template );
                widget.transform.SetParent( transform );

                widget.Init( controller );
                // Init leaves the widget inactive, so it is activated only after initialization.
                widget.gameObject.SetActive( true );

                m_widgets.Add( controller, widget );
		    }
        }

		//--------------------------------------------------------------------------------------------------
		public void Unregister( CharacterController controller )
		{
			// Unknown controllers, and widgets Unity has already destroyed, are skipped. Removing
			// a missing key does nothing.
			if ( m_widgets.ContainsKey( controller ) && m_widgets[ controller ] != null )
			{ Destroy( m_widgets[ controller ].gameObject ); }

			m_widgets.Remove( controller );
		}
	}
}
