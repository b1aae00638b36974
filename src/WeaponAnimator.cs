/*
 * Drives a weapon's sprite once per frame after other updates. It hides the sprite or shows it
 * based on the owner's state, fades it in or out during draw and holster, and picks a top or side
 * sprite. It then rotates and mirrors the sprite toward the visible target or the facing
 * direction. Weapon.Awake calls Init, which must happen before LateUpdate reads m_weapon.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Boomtown {
	public class WeaponAnimator : MonoBehaviour {
		[SerializeField] private SpriteRenderer m_renderer;
		[SerializeField] private Sprite m_topView;
		[SerializeField] private Sprite m_sideView;
		private Weapon m_weapon;
		private bool m_drawn;

		public void Init(Weapon weapon) {
			m_weapon = weapon;
		}

		public Sprite GetIcon() {
			return m_sideView;
		}

		private void Awake() {
			m_renderer.enabled = false;
		}

		private void LateUpdate() {
			Character owner = m_weapon.GetOwner();
			// A holstered weapon stays visible while reloading, so the reload pose can be shown.
			if (owner == null || !owner.Visible || (owner.IsWeaponHolstered && !m_weapon.IsReloading)) {
				m_renderer.enabled = false;
				return;
			} else {
				m_renderer.enabled = true;
				// A dead owner's weapon is kept fully opaque, and its rotation is frozen at the
				// last frame.
				if (owner.IsDead) {
					SetAlpha(1);
					return;
				}
			}

			float alpha = 1;
			// Alpha follows draw progress up and holster progress down. It is also the blend
			// factor for the rotation below.
			if (owner.IsWeaponBeingDrawn) {
				alpha = owner.GetDrawProgress();
			} else if (owner.IsWeaponBeingHolstered) {
				alpha = 1 - owner.GetHolsterProgress();
			}
			SetAlpha(alpha);

			float angle = 0;
			bool facingUp = owner.GetFacing() == Facing.Up;
			// While reloading, the side sprite is tilted 45 degrees toward the vision side and
			// mirrored by the same rule that TransformAngle uses.
			if (m_weapon.IsReloading) {
				m_renderer.sprite = m_sideView;
				Vector3 dir = owner.GetVisionDirection();
				bool sideRight = dir.x > 0;
				Vector3 scale = Vector3.one;
				if (sideRight != facingUp) {
					scale.x = -1;
				}
				transform.localScale = scale;
				angle = sideRight ? -45 : 45;
			} else {
				bool isTopDown = owner.GetFacing() == Facing.Up || owner.GetFacing() == Facing.Down;
				if(isTopDown) {
					m_renderer.sprite = m_topView;
				} else {
					m_renderer.sprite = m_sideView;
				}
				Quaternion rotation = owner.GetVisionRotation();
				Vector3 euler = rotation.eulerAngles;
				angle = TransformAngle(euler.y);
			}

			Vector3 weaponEuler = Vector3.zero;
			weaponEuler.x = 90;
			// Blends from the holstered angle, TransformAngle(180), to the aim angle. Example:
			// alpha 0.5 lands halfway between them. TransformAngle runs again inside this call and
			// resets localScale.
			weaponEuler.z = Mathf.Lerp(TransformAngle(180), angle, alpha);
			transform.rotation = Quaternion.Euler(weaponEuler);

			// need to offset position in order to properly place weapons behind shoulders
			transform.localPosition = new Vector3(0, 0, facingUp ? 0.00001f : -0.00001f);
		}

		// adjusts rotation of weapon based on conditions
		private float TransformAngle(float angle) {
			Character owner = m_weapon.GetOwner();
			Character target = owner.GetTarget();
			bool facingUp = owner.GetFacing() == Facing.Up;

			if (target != null && Game.CharacterVisibility.HasFOV(owner, target)) {
				bool sideRight = target.GetCenter().x > m_weapon.transform.position.x;
				Vector3 scale = Vector3.one;
				if(sideRight != facingUp) {
					scale.x = -1;
				}
				transform.localScale = scale;
				angle = (sideRight ? 90 : -90) - angle;
			} else {
				Vector3 dir = owner.GetVisionDirection();
				bool sideRight = dir.x > 0;
				Vector3 scale = Vector3.one;
				if (sideRight != facingUp) {
					scale.x = -1;
				}
				transform.localScale = scale;
				angle = (sideRight ? 90 : -90) - angle;
			}
			return angle;
		}

		public SpriteRenderer GetRenderer() {
			return m_renderer;
		}

		/// <summary>
		/// Calls LateUpdate straight away so the sprite is correct in the same frame the draw
		/// completes.
		/// </summary>
		public void OnDrawn() {
			m_drawn = true;
			LateUpdate();
		}

		public void OnHolstered() {
			m_drawn = false;
		}

		/// <summary>
		/// Resets the tint to white on any change, so any other colour on the renderer is replaced.
		/// </summary>
		private void SetAlpha(float alpha) {
			Color color = m_renderer.color;
			if (color.a == alpha) return;
			Color newColor = Color.white;
			if (alpha < 1) {
				newColor.a = alpha;
			}
			m_renderer.color = newColor;
		}
	}
}
