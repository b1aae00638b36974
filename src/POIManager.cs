/*
 * Keeps one CharacterPOI marker per CharacterController, cloned from a template and parented under
 * this object. Register ignores controllers it already holds. Unregister destroys the marker if it
 * still exists and drops the entry. Flash forwards to the registered marker.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
    public class POIManager : MonoBehaviour {

        [SerializeField] private CharacterPOI m_characterPOITemplate;

        public float ScreenEdgeBuffer { get; private set; }
        private Dictionary<CharacterController, CharacterPOI> m_characterPOIs = new Dictionary<CharacterController, CharacterPOI>();
        private Dictionary<Area, POI> m_areaPOIs = new Dictionary<Area, POI>();

        private void Awake() {
            Game.UI.POIManager = this;

            // Read-only to other code and fixed at 0.05 here.
            ScreenEdgeBuffer = 0.05f;
        }

        public void Register(CharacterController controller) {
            if (!m_characterPOIs.ContainsKey(controller)) {
                CharacterPOI characterPOI = Instantiate(m_characterPOITemplate);
                characterPOI.transform.SetParent(transform);
                characterPOI.Init(controller);
                characterPOI.gameObject.SetActive(true);
                m_characterPOIs.Add(controller, characterPOI);
            }
        }

        public void Unregister(CharacterController controller) {
            // The null check skips a marker whose GameObject is already destroyed; the entry is
            // still removed below.
            if (m_characterPOIs.ContainsKey(controller) && m_characterPOIs[controller] != null) {
                Destroy(m_characterPOIs[controller].gameObject);
            }

            m_characterPOIs.Remove(controller);
        }

        public void Flash(CharacterController controller, float period, int count) {
            // The controller must be registered first, or the dictionary indexer throws
            // KeyNotFoundException.
            m_characterPOIs[controller].Enable();
            m_characterPOIs[controller].Flash(period, count);
        }
    }

} // Boomtown namespace
