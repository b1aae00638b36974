using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown {
    /// <summary>
    /// Makes the squad cards and talent buttons of the HUD: one card per player, and under it a
    /// button for each active talent the player has.
    /// </summary>
    public class AvatarManager : MonoBehaviour {

        [SerializeField] private PipeAvatar m_avatarTemplate;
        [SerializeField] private PipePerk m_perkTemplate;
        [SerializeField] private Transform m_avatarContainer;

        private Dictionary<int, Transform> m_perkContainers = new Dictionary<int, Transform>();

        private void Awake() {
            Game.UI.AvatarManager = this;
        }

        /// <summary>
        /// Called from PlayerController.Init, after the controller is registered under its index.
        /// </summary>
        public void AddPlayer(int index, bool possessed) {
            PlayerController controller = Game.PlayerInput.GetControlled()[index];
            PipeAvatar avatar = Instantiate(m_avatarTemplate, m_avatarContainer);
            avatar.name = "Avatar" + index;
            avatar.SetController(controller, possessed);
            m_perkContainers[index] = avatar.transform;

            // Passive talents act on their own and get no button.
            foreach (Perk perk in controller.GetCharacter().Perks.Where(perk => perk.IsActive)) {
                AddPerk(index, perk);
            }
        }

        public void AddPerk(int index, Perk perk) {
            PipePerk pipe = Instantiate(m_perkTemplate, m_perkContainers[index]);
            pipe.name = "Perk" + index + perk.GetName().Replace(" ", "");
            pipe.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(pipe.Click);
            pipe.Init(perk, index);
        }
    }
} // Boomtown namespace
