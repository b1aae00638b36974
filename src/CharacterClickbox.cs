/*
 * Forwards trigger contacts with other characters' clickboxes to the linked Character as neighbour
 * detected and undetected events. It also reports whether that character can be selected:
 * player-owned characters always can, others only when visible.
 */
using UnityEngine;

namespace Boomtown {
	public class CharacterClickbox : MonoBehaviour {
		[SerializeField]
		private Character m_character;

		public Character Character {
			get { return m_character; }
		}

		public bool IsSelectable {
			get { return m_character.IsPlayerOwned() || Game.CharacterVisibility.AmIVisible( m_character ); }
		}

		private void OnTriggerEnter( Collider other ) {
			CharacterClickbox clickbox = other.GetComponent<CharacterClickbox>();

			if( clickbox != null ) {
				m_character.OnNeighborDetected( clickbox.Character );
			}
		}

		private void OnTriggerExit( Collider other ) {
			CharacterClickbox clickbox = other.GetComponent<CharacterClickbox>();

			if( clickbox != null ) {
				m_character.OnNeighborUndetected( clickbox.Character );
			}
		}
	}
}
