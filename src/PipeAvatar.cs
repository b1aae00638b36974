/*
 * Drives one party member's portrait panel. SetController binds a PlayerController and fills in
 * the name, color and weapon. It also subscribes to the character's name and weapon events and can
 * play a slide-in intro. Update then polls the controller every frame to refresh health, the
 * action progress bar, ammo, the selection highlight, the avatar and the bounty marker, or
 * switches to the dead state. The pointer handlers only set the hover flag that Update reads, and
 * until SetController runs the panel stays inactive and Update does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Boomtown {

    public class PipeAvatar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

        private PlayerController m_controller;

        [SerializeField] private Button m_button;
        [SerializeField] private TMP_Text m_name;
        [SerializeField] private Slider m_health;
        [SerializeField] private Image m_avatar;
        [SerializeField] private Image m_weapon;
        [SerializeField] private TMP_Text m_ammo;
        [SerializeField] private GameObject m_bounty;
        [SerializeField] private Slider m_actionBar;
        [SerializeField] private TMP_Text m_actionText;
        [SerializeField] private Image m_selection;
        [SerializeField] private Image m_colorID;
        [SerializeField] private GameObject m_dead;
        [SerializeField] private TMP_Text m_newMember;
        [SerializeField] private GameObject m_container;

        /// <summary>
        /// Set by the pointer handlers and read in Update for the hover highlight.
        /// </summary>
        private bool m_mouseOnHover;
        /// <summary>
        /// Stays false until SetController runs, so Update skips an unbound panel.
        /// </summary>
        private bool m_initialized;

        private void Awake() {
            // The panel hides itself until a controller is assigned; SetController reactivates it.
            gameObject.SetActive(false);
            m_dead.SetActive(false);
            m_actionBar.gameObject.SetActive(false);
            m_newMember.enabled = false;
            ShowBounty(false);
        }

        public void SetController(PlayerController controller, bool possessed) {
            gameObject.SetActive(true);
            m_initialized = true;
            m_controller = controller;

            m_colorID.color = controller.GetColor();

            m_button.onClick.AddListener(() => {
                Game.PlayerInput.AvatarSelectController(controller);
            });

            m_name.text = controller.GetCharacter().m_name.GetFullName();

            // Callback to tell us when the character changes its name
            controller.GetCharacter().OnNameChanged += () => {
                // Reads through the stored field rather than the captured argument, and does
                // nothing once the controller or its character is gone.
                if (m_controller != null && m_controller.GetCharacter() != null)
                    m_name.text = m_controller.GetCharacter().m_name.GetFullName();
            };

            if (controller.GetCharacter().Weapon != null) {
                m_weapon.sprite = controller.GetCharacter().Weapon.Icon;
            }
            else {
                // With no weapon the icon stays hidden until the OnReceiveWeapon handler below
                // shows it.
                m_weapon.enabled = false;
            }

            // Another callback to tell us when the character receives a new weapon
            controller.GetCharacter().OnReceiveWeapon += (weapon) => {
                m_weapon.sprite = weapon.Icon;
                m_weapon.enabled = true;
            };

            ShowBounty(false);

            // Without possessed, the panel appears in place with no intro.
            if (possessed) {
                StartCoroutine(PlayNewMemberFX());
            }
        }

        IEnumerator PlayNewMemberFX() {
            const float duration = 1.5f;
            // The container's current position is its resting place; it is moved 250 units left
            // and slides back after the glow.
            Vector3 destination = m_container.transform.localPosition;
            Vector3 origin = destination;
            origin.x -= 250f;
            m_container.transform.localPosition = origin;
            m_newMember.enabled = true;
            
            Color32 white = new Color32(255, 255, 255, 128);
            Color32 glow = new Color32(51, 170, 255, 255);

            Game.Time.SetTimer(duration, null, (elapsed) => {
                // PingPong(elapsed, 0.25) * 4 rises from 0 to 1 over 0.25 and falls back, e.g.
                // elapsed 0.1 gives 0.4 and 0.35 gives 0.6. The label therefore pulses between
                // half-transparent white and blue.
                m_newMember.color = Color32.Lerp(white, glow, Smooth.Lerp(0f, 1f, Mathf.PingPong(elapsed, 0.25f) * 4f));
            });

            // This wait follows scaled time, so slowing the game stretches the intro.
            yield return new WaitForSeconds(duration);

            m_newMember.enabled = false;

            float slideInTime = 0.25f;
            Game.Time.SetTimer(slideInTime, () => {
                // The completion callback snaps to the exact destination in case the last update
                // stopped short of it.
                m_container.transform.localPosition = destination;
            }, (elapsed) => {
                // Elapsed is divided by slideInTime here, e.g. 0.125 gives the midpoint of the
                // slide.
                m_container.transform.localPosition = Smooth.Lerp(origin, destination, elapsed / slideInTime);
            });
        }

        public void OnPointerEnter(PointerEventData eventData) {
            m_mouseOnHover = true;
        }

        public void OnPointerExit(PointerEventData eventData) {
            m_mouseOnHover = false;
        }

        private void Update() {
            if (!m_initialized) {
                return;
            }

            // A missing or dead controller puts the panel into its dead state each frame and skips
            // all other updates.
            if (m_controller == null || m_controller.IsDead) {
                m_weapon.gameObject.SetActive(false);
                m_health.gameObject.SetActive(false);
                m_actionBar.gameObject.SetActive(false);
                ShowBounty(false);
                m_selection.enabled = false;
                m_dead.SetActive(true);
                return;
            }

            Character c = m_controller.GetCharacter();

            // Health
            m_health.value = c.GetHealth();
            m_health.maxValue = c.GetMaxHealth();

            // Action Bar
            bool holdingActionBar = false;

            // The first matching check wins, so drawing outranks holstering, reloading and
            // drinking.
            if (c.IsWeaponBeingDrawn) {
                m_actionBar.value = c.GetDrawProgress();
                m_actionText.text = "DRAWING";
                holdingActionBar = true;
            }
            else if (c.IsWeaponBeingHolstered) {
                m_actionBar.value = c.GetHolsterProgress();
                m_actionText.text = "HOLSTERING";
                holdingActionBar = true;
            }
            else if (c.IsReloading) {
                m_actionBar.value = c.Weapon.GetReloadProgress();
                m_actionText.text = "RELOADING";
                holdingActionBar = true;
            }
            else if (c.IsDrinkingElixir) {
                m_actionBar.value = c.GetElixirProgress();
                m_actionText.text = "DRINKING";
                holdingActionBar = true;
            }

            // The bar is visible only while one of those actions is in progress.
            m_actionBar.gameObject.SetActive(holdingActionBar);

            // Weapon Info
            if (c.Weapon != null && !holdingActionBar) {
                // Ammo display
                int ammo = c.GetAmmo();
                // Ammo shows only with a weapon and no action bar, so the action bar takes its
                // place.
                m_ammo.text = ammo.ToString();
                m_ammo.enabled = true;

                Color baseColor = SpriteRef.EnabledUITextColor;
                // A drawn weapon shows at full alpha, a holstered one at 0.375.
                baseColor.a = c.IsWeaponDrawn ? 1f : 0.375f;

                // Icon & Ammo display color
                if (c.IsAmmoLow()) {
                    // Low ammo swaps in a warning color, with its own color for zero ammo. It also
                    // pulses alpha with game time: 0.375 to 1 for a drawn weapon and 0.1 to 0.5
                    // for a holstered one, one cycle every 0.5.
                    baseColor = ammo == 0 ? SpriteRef.OutOfAmmoColor : SpriteRef.LowAmmoColor;

                    if (c.IsWeaponDrawn) {
                        baseColor.a = Smooth.Lerp(0.375f, 1f, Mathf.PingPong(Game.Time.GetGameTime(), 0.25f) * 4f);
                    }
                    else {
                        baseColor.a = Smooth.Lerp(0.1f, 0.5f, Mathf.PingPong(Game.Time.GetGameTime(), 0.25f) * 4f);
                    }
                }
                else {
                    baseColor.a = c.IsWeaponDrawn ? 1f : 0.375f;
                }

                m_ammo.color = baseColor;
                // The weapon icon shares the ammo text's color and alpha.
                m_weapon.color = baseColor;
            }
            else {
                // Only the ammo text is hidden here; the weapon icon keeps its last color.
                m_ammo.enabled = false;
            }

            // Selection and hover FX
            m_selection.enabled = m_controller.IsSelected || m_mouseOnHover;
            // Selected gives alpha 1 and hover alone gives 0.5; the remaining 1 applies only while
            // the image is disabled.
            float alpha = m_controller.IsSelected ? 1f : (m_mouseOnHover ? 0.5f : 1f);
            m_selection.canvasRenderer.SetAlpha(alpha);

            // Character avatar
            m_avatar.sprite = c.GetAvatar();

            // Bounty
            if (holdingActionBar) {
                ShowBounty(false);
            }
            else {
                // The bounty marker shows only at Fatal global threat and stays hidden while the
                // action bar is up.
                ShowBounty(Threat.GetGlobalThreatLevel(c) == ThreatLevel.Fatal);
            }
        }

        private void ShowBounty(bool value) {
            m_bounty.SetActive(value);
        }
    }
} // Boomtown namespace
