/*
 * Drives a character's layered sprite rig of head, body, two hands, highlight and blood pool from
 * the owning Character's state. Init wires in the appearance and the per-part effect components,
 * and subscribes to the owner's possession and hit events. Each LateUpdate then derives the facing
 * from the vision rotation, picks frames and restacks the parts' depths. Timed effects such as
 * blinking, hit flashes, death, dives, reloads and recoil run through Game.Time timers. They leave
 * their results in shared fields (m_showPain, m_blink, m_diving and the hand offsets) that
 * LateUpdate reads every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
	[RequireComponent(typeof(Character))]
	public class CharacterAnimator : MonoBehaviour {
		public enum WeaponHand {
			Right,
			Left,
			Both,
		}

		/// <summary>
		/// Set by Init; almost every method dereferences it, so Init has to run before the
		/// component updates.
		/// </summary>
		private Character m_owner;
		[SerializeField]
		private Transform m_spriteTransform;
		[SerializeField]
		private SpriteRenderer m_head;
		[SerializeField]
		private SpriteRenderer m_body;
		[SerializeField]
		private SpriteRenderer m_highlight;
		/// <summary>
		/// Fetched from m_highlight in Init; recoloured on attention and disabled by
		/// DisableAllFeedbackFX.
		/// </summary>
		private _2dxFX_PlasmaShield m_highlightFX;
		[SerializeField]
		private SpriteRenderer m_leftHand;
		[SerializeField]
		private SpriteRenderer m_rightHand;
		/// <summary>
		/// Outline and hit-flash lists both hold the head, body, left hand and right hand
		/// components, in that order.
		/// </summary>
		private List<_2dxFX_Outline> m_outlines;
		private List<Sprite> m_headSprites;
		private List<Sprite> m_bodySprites;

		[SerializeField]
		private Transform m_handsTransform;
		private SpriteRenderer m_heldObject;
		private List<_2dxFX_Negative> m_hitFX;
		[SerializeField]
		private Transform m_bloodTransform;
		[SerializeField]
		private SpriteRenderer m_bloodPool;
		[SerializeField]
		private _2dxFX_DestroyedFX m_bloodPoolFX;
		/// <summary>
		/// Indices into the appearance's sprite lists. Blinking facing Up reuses frame 3, the
		/// normal Up head, so no blink shows from behind.
		/// </summary>
		private Dictionary<Facing, int> m_headFrameIdByFacing = new Dictionary<Facing, int>() {
			{ Facing.Left, 0 },
			{ Facing.Down, 1 },
			{ Facing.Right, 2 },
			{ Facing.Up, 3 }
		};
		private Dictionary<Facing, int> m_blinkFrameIdByFacing = new Dictionary<Facing, int>() {
			{ Facing.Left, 4 },
			{ Facing.Down, 5 },
			{ Facing.Right, 6 },
			{ Facing.Up, 3 }
		};
		private Dictionary<Facing, int> m_bodyFrameIdByFacing = new Dictionary<Facing, int>() {
			{ Facing.Left, 0 },
			{ Facing.Down, 1 },
			{ Facing.Right, 2 },
			{ Facing.Up, 3 }
		};
		/// <summary>
		/// Stored as whatever Facing value SetFacing computes, so these dictionaries need an entry
		/// for every value it can produce.
		/// </summary>
		private Facing m_facing;
		private bool m_headStaysOnTop;
		private bool m_headLayerInverted;
		private const int DEATH_FRAME = 7;
		private const float MIN_SQR_VELOCITY_TO_FACE = 0.01f;
		private const float BODY_MOVE_TILT_ANGLE = 1.5f;
		private const float BODY_MOVE_TILT_INTERVAL = 0.15f;
		private const float MIN_BLINK_INTERVAL = 3.0f;
		private const float MAX_BLINK_INTERVAL = 4.0f;
		private const float BLINK_DURATION = 0.15f;
		private bool m_showPain;
		private bool m_blink;
		private bool m_diving;
		private float m_headHeight;
		private Vector2 m_leftHandOrigin;
		private Vector2 m_rightHandOrigin;
		/// <summary>
		/// Added to the captured hand origins each frame; the dive, reload, recoil and raise/lower
		/// animations write them and ResetHandOffsets zeroes them.
		/// </summary>
		private Vector2 m_leftHandOffset;
		private Vector2 m_rightHandOffset;
		private WeaponHand m_weaponHand;
		private static Color DEAD_COLOR = new Color(0.8f, 0.8f, 0.8f, 1.0f);
		private const float DEAD_DEPTH_ADJUSTMENT = 0.00005f;
		private const float DIVE_ANIM_SEC = 0.375f;
		private const float HOLD_HAND_X = 0.2f;
		private const float FEED_HAND_X = 0.325f;
		private const float BLOWBACK_TIME = 0.25f;
		private const float BLOWBACK_DISTANCE = 0.15f;

		/// <summary>
		/// Copies the appearance data and gathers the outline and negative-colour components from
		/// the four part renderers. It then hides outlines and the blood pool until they are
		/// needed.
		/// </summary>
		public void Init(Character owner, Appearance appearance) {
			m_owner = owner;
			m_owner.OnPossessed += OnPossessed;
			m_owner.OnHit += OnHit;
			m_headSprites = appearance.m_headSprites;
			m_bodySprites = appearance.m_bodySprites;
			m_headHeight = appearance.m_headHeight;
			m_headStaysOnTop = appearance.m_headStaysOnTop;
			// Only this occupation gets its head depth offset sign flipped in LateUpdate and in
			// the death fade.
			m_headLayerInverted = m_owner.m_occupation == Occupation.Madame;
			m_outlines = new List<_2dxFX_Outline>();
			m_outlines.Add(m_head.GetComponent<_2dxFX_Outline>());
			m_outlines.Add(m_body.GetComponent<_2dxFX_Outline>());
			m_outlines.Add(m_leftHand.GetComponent<_2dxFX_Outline>());
			m_outlines.Add(m_rightHand.GetComponent<_2dxFX_Outline>());
			m_outlines.ForEach(c => { c.enabled = false; });
			m_bloodPool.enabled = false;
			m_bloodPoolFX.enabled = false;
			m_hitFX = new List<_2dxFX_Negative>();
			m_hitFX.Add(m_head.GetComponent<_2dxFX_Negative>());
			m_hitFX.Add(m_body.GetComponent<_2dxFX_Negative>());
			m_hitFX.Add(m_leftHand.GetComponent<_2dxFX_Negative>());
			m_hitFX.Add(m_rightHand.GetComponent<_2dxFX_Negative>());
			m_highlightFX = m_highlight.GetComponent<_2dxFX_PlasmaShield>();
		}

		private void OnGameBegin() {
			if (m_owner.IsPlayerOwned())
				SetLayer(Game.CharacterLayer);
		}

		private void SetLayer(int layer) {
			m_head.gameObject.layer = layer;
			m_body.gameObject.layer = layer;
			m_leftHand.gameObject.layer = layer;
			m_rightHand.gameObject.layer = layer;
		}

		/// <summary>
		/// The right-facing head frame serves as the portrait.
		/// </summary>
		public Sprite GetAvatar() {
			return m_headSprites[m_headFrameIdByFacing[Facing.Right]];
		}

		/// <summary>
		/// Hand origins are captured once here; LateUpdate rebuilds hand positions from them every
		/// frame so offsets never accumulate.
		/// </summary>
		private void Start() {
			ScheduleNextBlink();
			m_leftHandOrigin = m_leftHand.transform.localPosition;
			m_rightHandOrigin = m_rightHand.transform.localPosition;
		}

		/// <summary>
		/// Together with Blink this forms a self-rescheduling loop: 3 to 4 seconds open, then 0.15
		/// seconds closed. Either step returns early once the owner is apparently dead, which ends
		/// the cycle.
		/// </summary>
		private void ScheduleNextBlink() {
			if (m_owner.IsApparentlyDead)
				return;
			m_blink = false;
			float delay = Random.Range(MIN_BLINK_INTERVAL, MAX_BLINK_INTERVAL);
			Game.Time.SetTimer(delay, Blink);
		}

		private void Blink() {
			if (m_owner.IsApparentlyDead)
				return;
			m_blink = true;
			Game.Time.SetTimer(BLINK_DURATION, ScheduleNextBlink);
		}

		public void OnPossessed() {
			if (Game.IsPreGame && m_owner.IsPlayerOwned())
				SetLayer(Game.UILayer);
		}

		/// <summary>
		/// Hovered characters get white (own) or the hostile colour; otherwise own ones get the
		/// friendly colour and others the hostile colour. Outlines and the plasma highlight always
		/// share the colour.
		/// </summary>
		private void UpdateAttentionColor() {
			if (m_owner.Controller.IsMouseOver) {
				Color attentionColor = m_owner.IsPlayerOwned() ? Color.white : SpriteRef.HostileWorldColor;
				m_outlines.ForEach(c => { c._ColorX = attentionColor; });
				m_highlightFX._ColorX = attentionColor;
			}
			else {
				Color attentionColor = m_owner.IsPlayerOwned() ? SpriteRef.FriendlyWorldColor : SpriteRef.HostileWorldColor;
				m_outlines.ForEach(c => { c._ColorX = attentionColor; });
				m_highlightFX._ColorX = attentionColor;
			}
		}

		private void LateUpdate() {
			bool visible = m_owner.Visible;
			m_head.enabled = visible;
			m_body.enabled = visible;
			m_leftHand.enabled = visible;
			m_rightHand.enabled = visible;

			// Dead or hidden characters skip all attention effects and the pose and depth work
			// below, so the death pose set elsewhere is not overwritten.
			if (!m_owner.Visible || m_owner.IsApparentlyDead) {
				m_highlight.enabled = false;
				m_outlines.ForEach(c => { c.enabled = false; });
				return;
			}

			// Attention is drawn on hover, or for a non-player character hostile to the current
			// selection while in tactics mode and inside the selected character's field of view.
			bool drawAttention = m_owner.Controller.IsMouseOver || (!m_owner.IsPlayerOwned()
				&& Game.PlayerInput.HasSelected
				&& Game.PlayerInput.IsHostileToSelected(m_owner)
				&& Game.PlayerInput.IsInTacticsMode()
				&& Game.PlayerInput.IsInFOVOfSelected(m_owner));
			if (drawAttention) {
				UpdateAttentionColor();
			}
			m_highlight.enabled = drawAttention;
			m_outlines.ForEach(c => { c.enabled = drawAttention; });

			bool isMoving = m_owner.IsMoving;
			Transform useTransform = m_owner.GetUsePoint();
			SetFacing(m_owner.GetVisionRotation());

			Vector3 localPosition;
			// move to the sorted depth of the players feet. everything between feet and waist should be at this depth
			float depth = -(Character.GetSortedDepth(this.transform.position));
			float headDepthOffset = (!m_headStaysOnTop && m_facing == Facing.Up) ? -0.0001f : 0.0001f;
			if (m_headLayerInverted)
				headDepthOffset = -headDepthOffset;
			float handDepthOffset = (m_facing == Facing.Up) ? -0.000001f : 0.000001f;
			float headDepth = depth - headDepthOffset;
			float handDepth = depth - handDepthOffset*2;

			localPosition = m_body.transform.localPosition;
			localPosition.z = depth;
			m_body.transform.localPosition = localPosition;
			m_highlight.transform.localPosition = localPosition;

			localPosition = m_head.transform.localPosition;
			localPosition.z = headDepth;
			localPosition.y = m_headHeight;
			m_head.transform.localPosition = localPosition;

			localPosition = m_leftHandOrigin;
			localPosition.x += m_leftHandOffset.x;
			localPosition.y += m_leftHandOffset.y;
			// The left hand stays at z 0 when facing Right and the right hand when facing Left;
			// otherwise both use handDepth.
			localPosition.z = (m_facing != Facing.Right) ? handDepth : 0.0f;
			m_leftHand.transform.localPosition = localPosition;

			localPosition = m_rightHandOrigin;
			localPosition.x += m_rightHandOffset.x;
			localPosition.y += m_rightHandOffset.y;
			localPosition.z = (m_facing != Facing.Left) ? handDepth : 0.0f;
			m_rightHand.transform.localPosition = localPosition;

			// The hand on the far side is shrunk for perspective; the near one is full size.
			if (m_facing == Facing.Left) {
				m_rightHand.transform.localScale = Vector3.one * 0.85f;
				m_leftHand.transform.localScale = Vector3.one;
			}
			else if (m_facing == Facing.Right) {
				m_leftHand.transform.localScale = Vector3.one * 0.85f;
				m_rightHand.transform.localScale = Vector3.one;
			}
			else {
				m_leftHand.transform.localScale = Vector3.one;
				m_rightHand.transform.localScale = Vector3.one;
			}
			
			// A blind or pained character shows the same closed-eye frame as a blink.
			m_head.sprite = (!m_owner.IsBlind && !m_showPain && !m_blink) ? m_headSprites[m_headFrameIdByFacing[m_facing]] : m_headSprites[m_blinkFrameIdByFacing[m_facing]];
			m_body.sprite = m_bodySprites[m_bodyFrameIdByFacing[m_facing]];
			m_highlight.sprite = m_body.sprite;

			bool flipHand = m_facing == Facing.Up;
			Vector3 handScale = Vector3.one;
			if( flipHand )
				handScale.x = -1.0f;
			// Facing Up mirrors the whole hands rig horizontally.
			m_handsTransform.localScale = handScale;

			// While diving the dive timer owns the sprite rotation, so tilting is skipped.
			if( !m_diving ) {
				if( isMoving && m_owner.GetSpeed() > 0.1f ) {
					// tilt the sprite to either side while moving
					float speedScale = m_owner.GetSpeedScale();
					// The scaled time cycles through a 0.3 s window; the first 0.15 s tilts -1.5
					// degrees and the rest +1.5. For example, 0.1 gives -1.5 and 0.2 gives +1.5.
					float tiltDirection = (Time.time * speedScale % (BODY_MOVE_TILT_INTERVAL * 2.0f)) - BODY_MOVE_TILT_INTERVAL <= 0.0f ? -1.0f : 1.0f;
					float desiredTilt = tiltDirection * BODY_MOVE_TILT_ANGLE;
					m_spriteTransform.rotation = Quaternion.Euler(90.0f, 0.0f, desiredTilt);
				}
				else {
					m_spriteTransform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
				}
			}
		}

		private void SetFacing(Quaternion rotation) {
			float angle = rotation.eulerAngles.y;
			// Multiplying by 0.0111 maps each 90 degrees to about one step, counting down from 7,
			// and the result is wrapped to 0..3. Angle 0 gives 3, 90 gives 2 (6.001 rounds to 6),
			// 180 gives 1 and 270 gives 0. The Facing meaning follows that enum's declared order.
			int frame = Mathf.RoundToInt(7.0f - angle * 0.0111f) % 4;
			m_facing = (Facing)frame;
		}

		public Facing GetFacing() {
			return m_facing;
		}

		public void SetWeaponHand(WeaponHand weaponHand) {
			m_weaponHand = weaponHand;
		}

		/// <summary>
		/// Reparents the weapon to the hand and centres it, so it then follows every hand offset
		/// and scale change.
		/// </summary>
		public void HoldLeft( Weapon weapon ) {
			weapon.transform.SetParent( m_leftHand.transform );
			weapon.transform.localPosition = Vector3.zero;
		}

		public void HoldRight( Weapon weapon ) {
			weapon.transform.SetParent( m_rightHand.transform );
			weapon.transform.localPosition = Vector3.zero;
		}

		public Transform GetSpriteTransform() {
			return m_spriteTransform;
		}

		/// <summary>
		/// Shows the pain face and turns on the negative-colour flash for 0.15 s. For ratios within
		/// 0..1 PingPong returns the ratio unchanged, so at 0.075 s the negative amount is 0.5.
		/// </summary>
		public void OnHit() {
			if (m_owner.IsDead)
				return;
			m_showPain = true;
			m_hitFX.ForEach(fx => { fx.enabled = true; });
			const float fxDuration = 0.15f;
			Game.Time.SetTimer(fxDuration, () => {
				m_showPain = false;
				m_hitFX.ForEach(fx => { fx.enabled = false; });
			},
			elapsed => {
				float negative = Mathf.PingPong(elapsed / fxDuration, 1.0f);
				m_hitFX.ForEach(fx => { fx.Negative = negative; });
			});
		}

		/// <summary>
		/// Lays the body on its side away from the killing impulse (x &gt; 0 tilts -90), mirrors
		/// the blood to match and fades the blood pool in over one second. Meanwhile the parts tint
		/// towards grey and sink slightly in depth.
		/// </summary>
		public void OnDeath() {
			m_showPain = false;
			m_blink = false;
			m_head.sprite = m_headSprites[DEATH_FRAME];
			m_body.sprite = m_bodySprites[m_bodyFrameIdByFacing[Facing.Down]];
			m_highlight.enabled = false;

			bool goingRight = m_owner.GetKillingImpulse().x > 0.0f;
			float tilt = goingRight ? -90.0f : 90.0f;
			m_spriteTransform.rotation = Quaternion.Euler(90.0f, 0.0f, tilt);
			// mirror blood
			if (!goingRight)
				m_bloodTransform.localScale = new Vector3(1.0f, -1.0f, 1.0f);

			m_bloodPool.enabled = true;
			m_bloodPoolFX.enabled = true;
			const float fxDuration = 1.0f;
			// After the fade the blood pool is unparented so it no longer follows the character's
			// transform.
			Game.Time.SetTimer(fxDuration, () => {
				if (m_bloodPoolFX != null)
					m_bloodPoolFX.transform.SetParent(null);
			},
			elapsed => {
				float scale = elapsed / fxDuration;
				// The blood pool's Destroyed value goes from 1 to 0.2; at half time (scale 0.5) it
				// is 0.6, and the depth shift is 0.000025.
				m_bloodPoolFX.Destroyed = Mathf.Lerp(1.0f, 0.2f, scale);
				Color nextColor = Color.Lerp(Color.white, DEAD_COLOR, scale);
				m_head.color = nextColor;
				m_body.color = nextColor;
				m_leftHand.color = nextColor;
				m_rightHand.color = nextColor;

				Vector3 localPosition;
				// move to the sorted depth of the players feet. everything between feet and waist should be at this depth
				float depth = -(Character.GetSortedDepth(this.transform.position)) + Mathf.Lerp(0.0f, DEAD_DEPTH_ADJUSTMENT, scale);
				// Unlike LateUpdate, the head and hand offsets here do not depend on facing. The
				// hands' zero-depth choice still uses the last facing set before death.
				float headDepthOffset = 0.00001f; // head always faces the world
				if (m_headLayerInverted)
					headDepthOffset = -headDepthOffset;
				float handDepthOffset = 0.00001f;
				float headDepth = depth - headDepthOffset;
				float handDepth = depth - handDepthOffset * 2;

				localPosition = m_body.transform.localPosition;
				localPosition.z = depth;
				m_body.transform.localPosition = localPosition;
				m_highlight.transform.localPosition = localPosition;

				localPosition = m_head.transform.localPosition;
				localPosition.z = headDepth;
				localPosition.y = m_headHeight;
				m_head.transform.localPosition = localPosition;

				localPosition = m_leftHandOrigin;
				localPosition.x += m_leftHandOffset.x;
				localPosition.y += m_leftHandOffset.y;
				localPosition.z = (m_facing != Facing.Right) ? handDepth : 0.0f;
				m_leftHand.transform.localPosition = localPosition;

				localPosition = m_rightHandOrigin;
				localPosition.x += m_rightHandOffset.x;
				localPosition.y += m_rightHandOffset.y;
				localPosition.z = (m_facing != Facing.Left) ? handDepth : 0.0f;
				m_rightHand.transform.localPosition = localPosition;
			},
			false); // can't persist, if player gets destroyed prematurely

			DisableAllFeedbackFX();
		}

		/// <summary>
		/// Same fallen pose as OnDeath, but without the blood pool, the colour and depth fade, or
		/// turning off the highlight and feedback effects.
		/// </summary>
		public void OnPlayDead() {
			m_showPain = false;
			m_blink = false;
			m_head.sprite = m_headSprites[DEATH_FRAME];
			m_body.sprite = m_bodySprites[m_bodyFrameIdByFacing[Facing.Down]];

			bool goingRight = m_owner.GetKillingImpulse().x > 0.0f;
			float tilt = goingRight ? -90.0f : 90.0f;
			m_spriteTransform.rotation = Quaternion.Euler(90.0f, 0.0f, tilt);
			// mirror blood
			if (!goingRight)
				m_bloodTransform.localScale = new Vector3(1.0f, -1.0f, 1.0f);
		}

		private void DisableAllFeedbackFX() {
			m_outlines.ForEach(fx => { fx.enabled = false; });
			m_hitFX.ForEach(fx => { fx.enabled = false; });
			m_highlightFX.enabled = false;
		}

		private void ResetHandOffsets() {
			m_leftHandOffset = Vector2.zero;
			m_rightHandOffset = Vector2.zero;
		}

		/// <summary>
		/// Raises both hands, then runs a 0.375 s timer that clears m_diving and resets the hands.
		/// A roll spins a full 360 degrees while lifting the sprite by |sin(angle/2)| times the
		/// half height, which peaks at 180 degrees halfway through.
		/// </summary>
		public void OnDive( Vector3 diveDirection ) {
			// A roll plays only when the sideways part of the direction exceeds 0.25; it rolls
			// the way the dive goes.
			bool roll = Mathf.Abs(diveDirection.x) > 0.25f;
			bool goingRight = diveDirection.x > 0f;
			float desiredTilt = goingRight ? -360.0f : 360.0f;
			// straighten
			m_leftHandOffset.y = 0.5f;
			m_rightHandOffset.y = 0.5f;
			Game.Time.SetTimer(DIVE_ANIM_SEC,() => {
				m_diving = false;
				ResetHandOffsets();
			},
			elapsed => {
				// roll
				if( roll ) {
					float angle = Mathf.Lerp(0.0f, desiredTilt, elapsed / DIVE_ANIM_SEC);
					m_spriteTransform.rotation = Quaternion.Euler(90.0f, 0.0f, angle);
					m_spriteTransform.localPosition = Vector3.forward * Mathf.Abs(Mathf.Sin((angle * 0.5f) * Mathf.Deg2Rad)) * Character.HalfHeight;
				}
			},
			false); // this action won't occur in the main menu, false means 'don't persist'
			// Setting the flag stops LateUpdate from resetting the rotation while the roll
			// animates.
			m_diving = true;
		}

		/// <summary>
		/// Pulls the weapon hand back by 0.2, or both hands when the weapon is held in both. With
		/// one weapon hand, the other hand moves out to 0.325 over timePerBullet. All offsets reset
		/// when the timer ends.
		/// </summary>
		public void OnLoadBullet( float timePerBullet ) {
			// pull hand back
			if (m_weaponHand == WeaponHand.Left)
				m_leftHandOffset.x = -HOLD_HAND_X;
			else if (m_weaponHand == WeaponHand.Right)
				m_rightHandOffset.x = HOLD_HAND_X;
			else {
				m_leftHandOffset.x = -HOLD_HAND_X;
				m_rightHandOffset.x = HOLD_HAND_X;
			}

			Game.Time.SetTimer(timePerBullet,() => {
				ResetHandOffsets();
			},
			elapsed => {
				// Evaluated each tick; with WeaponHand.Both neither branch applies, so both hands
				// stay pulled back.
				float offset = Smooth.Lerp(0.0f, FEED_HAND_X, elapsed / timePerBullet);
				if (m_weaponHand == WeaponHand.Left)
					m_rightHandOffset.x = offset;
				else if (m_weaponHand == WeaponHand.Right)
					m_leftHandOffset.x = -offset;
			},
			false); // this action won't occur in the main menu, false means 'don't persist'
		}

		/// <summary>
		/// Pushes the weapon hand or hands opposite the vision direction, mapping world x and z to
		/// hand x and y. The push decays linearly from 0.15 to 0 over 0.25 s; at 0.125 s it is
		/// 0.075.
		/// </summary>
		public void OnWeaponFired() {
			Game.Time.SetTimer(BLOWBACK_TIME, () => {
				ResetHandOffsets();
			},
			elapsed => {
				float offset = (1.0f - (elapsed / BLOWBACK_TIME)) * BLOWBACK_DISTANCE;
				Vector3 dir = m_owner.GetVisionDirection();
				Vector2 fireOffset = new Vector2(-dir.x * offset, -dir.z * offset);

				if (m_weaponHand == WeaponHand.Left) {
					m_leftHandOffset = fireOffset;
				}
				else if (m_weaponHand == WeaponHand.Right) {
					m_rightHandOffset = fireOffset;
				}
				else {
					m_leftHandOffset = fireOffset;
					m_rightHandOffset = fireOffset;
				}
			},
			false); // doesn't work in main menu, false means don't persist
		}

		/// <summary>
		/// Only the vertical offsets change; any horizontal offsets already set are kept.
		/// </summary>
		public void OnRaiseHands() {
			m_leftHandOffset.y = 0.5f;
			m_rightHandOffset.y = 0.5f;
		}

		public void OnLowerHands() {
			ResetHandOffsets();
		}
    }
}
