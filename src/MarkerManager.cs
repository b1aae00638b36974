/*
 * Keeps one destination marker sprite per player controller in a dictionary. AddPlayer creates the
 * marker hidden. SetDestination places it, picks the sprite for the destination type and shows it,
 * while UpdateDestination only moves it. ClearDestination hides it and RemovePlayer destroys it.
 * Every method after AddPlayer uses the dictionary indexer, so the controller must be added first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
	//--------------------------------------------------------------------------------------------------
	public class MarkerManager
	{
		private Dictionary<PlayerController, PlayerMarkers> m_playerMarkersDictionary = new Dictionary<PlayerController, PlayerMarkers>();

		public class PlayerMarkers
		{
			public SpriteRenderer m_destinationMarker;
		}

		//--------------------------------------------------------------------------------------------------
		public void AddPlayer( PlayerController controller )
		{
			var markers = new PlayerMarkers();
			markers.m_destinationMarker = CreateSprite( "Destination Marker", SpriteRef.MoveMarker );
			// Dictionary.Add throws if the controller already has markers, so each player can be
			// added only once.
			m_playerMarkersDictionary.Add( controller, markers );
		}

		//--------------------------------------------------------------------------------------------------
		public void RemovePlayer( PlayerController controller )
		{
			// The indexer throws for a controller that was never added or has already been
			// removed.
			var markers = m_playerMarkersDictionary[ controller ];
			GameObject.Destroy( markers.m_destinationMarker.gameObject );

			m_playerMarkersDictionary.Remove( controller );
		}

		//--------------------------------------------------------------------------------------------------
		private SpriteRenderer CreateSprite( string name, Sprite sprite )
		{
			var go = new GameObject();
			go.layer = Game.UILayer;
			go.name = name;
			// Rotating 90 degrees about X lays the sprite flat in the horizontal plane. The
			// renderer stays disabled until a destination is set.
			go.transform.Rotate( 90.0f, 0.0f, 0.0f );
			var r = go.AddComponent<SpriteRenderer>();
			r.sprite = sprite;
			r.enabled = false;

			return r;
		}

		/// <summary>
		/// Creates and moves move location marker.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public void SetDestination( PlayerController controller, Vector3 worldPos, Destination type )
		{
			var markers = m_playerMarkersDictionary[ controller ];

			// The marker is pushed to the brush layer's depth rather than placed at the given
			// position as is.
			markers.m_destinationMarker.transform.position = Game.MapManager.PushToDepth( worldPos, MapManager.MapLayer.Brush );
			markers.m_destinationMarker.enabled = true;

			markers.m_destinationMarker.sprite = GetSpriteByDestination( type );
		}

		//--------------------------------------------------------------------------------------------------
		public void UpdateDestination( PlayerController controller, Vector3 worldPos )
		{
			var markers = m_playerMarkersDictionary[ controller ];

			markers.m_destinationMarker.transform.position = Game.MapManager.PushToDepth( worldPos, MapManager.MapLayer.Brush );
		}

		//--------------------------------------------------------------------------------------------------
		private Sprite GetSpriteByDestination( Destination type )
		{
			// Destination types other than MoveTo and Cover return null, which leaves the marker
			// with no sprite.
			Sprite sprite = null;
			switch ( type )
			{
				case Destination.MoveTo:
					sprite = SpriteRef.MoveMarker;
					break;
				case Destination.Cover:
					sprite = SpriteRef.CoverMarker;
					break;
			}

			return sprite;
		}

		//--------------------------------------------------------------------------------------------------
		public void ClearDestination( PlayerController controller )
		{
			// A null controller is ignored here, but an unregistered one still throws at the
			// indexer below.
			if ( controller == null ) return;

			var markers = m_playerMarkersDictionary[ controller ];

			markers.m_destinationMarker.enabled = false;
		}
	}
}
