/*
 * Runs a single firearm: shot timing, ammunition, projectile launch, reloading and weapon sounds,
 * with tuning read from an inspector-edited Data struct. Fire passes the m_ready and m_reloading
 * gates, spends a round through ConsumeAmmo, takes pooled projectiles from WeaponHandler.Instance,
 * starts the ShootDelay cooldown, plays effects and alerts characters in earshot. The Reload
 * coroutine moves rounds from the reserve count into the loaded count, either all at once or one
 * at a time. Awake must run before SetOwner, because the owner's extra-bullet bonus is added only
 * while the magazine still holds exactly its base size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Boomtown {
	public class Weapon : MonoBehaviour {
		/// <summary>
		/// Per-weapon tuning values. The Range attributes only limit the inspector sliders; nothing
		/// in code clamps these values.
		/// </summary>
		[System.Serializable]
		public struct Data {
			public string m_name;
			public int m_startingAmmo;
			public int m_magazineSize;
			public bool m_infiniteAmmo;
			public bool m_usesMagazines;
			public bool m_infiniteMagazines;
			/// <summary>
			/// Seconds between shots before ShootDelay divides the value by the owner's
			/// FiringSpeedMod.
			/// </summary>
			[Range(0, 2)] public float m_fireInterval;
			/// <summary>
			/// This value is a duration in seconds, not a rate. GetReloadSpeed multiplies it by
			/// owner modifiers, so a larger value gives a slower reload.
			/// </summary>
			[Range(0f, 10f)] public float m_reloadSpeed;
			[Range(0, 50)] public float m_projectileSpeed;
			[Range(1, 5)] public int m_penetrativeForce;
			public AnimationCurve m_damageFalloff;
			[Range(1, 16)] public int m_numberOfProjectiles;
			[Range(0f, 30)] public float m_spread;
			[Range(1, 100)] public int m_damage;
			/// <summary>
			/// The range values are only returned by getters, and the Sqr variants square them for
			/// comparison against sqrMagnitude.
			/// </summary>
			public float m_idealRange;
			public float m_maxRange;
			public ProjectileType m_projectileType;
			public AudioClip[] m_firingAudio;
			public AudioClip[] m_loadAudio;
			public AudioClip m_drawAudio;
			public AudioClip m_holsterAudio;
			public AudioClip m_cockAudio;
			/// <summary>
			/// Chooses the Reload branch: true loads round by round with a sound each, false fills
			/// the magazine in one timed step.
			/// </summary>
			public bool m_loadPerBullet;
			public bool m_cockAfterShot;
			/// <summary>
			/// Awake squares this value once so NotifyCharacters can compare it with squared
			/// distances and avoid a square root.
			/// </summary>
			[Range(0, 25)] public float m_audibleRange;
			[Range(0.1f, 2f)] public float m_drawTime;
			[Range(0.1f, 2f)] public float m_holsterTime;
			/// <summary>
			/// Seconds after a shot before the cock sound plays; this is used only when
			/// m_cockAfterShot is set and a cock clip is assigned.
			/// </summary>
			public float m_cockSoundDelay;
			public Sprite m_icon;
			public Sprite m_dualIcon;
			public bool m_dualWieldable;
			public DamageType m_damageType;
		}

		/// <summary>
		/// Null until SetOwner is called. CreateProjectile, ShootDelay, Reload and GetReloadSpeed
		/// dereference it without checking.
		/// </summary>
		public Character m_owner { get; private set; }
		public WeaponAnimator m_animator { get; private set; }

		public bool m_autoReload;

		/// <summary>
		/// False while the ShootDelay cooldown is running.
		/// </summary>
		public bool IsReady { get { return m_ready; } }
		public virtual bool IsReloading { get { return m_reloading; } }
		public virtual Sprite Icon { get {
			return m_data.m_icon;
		} }
		public Sprite DualIcon { get {
			return m_data.m_dualIcon;
		} }
		public bool IsDualWieldable { get {
			return m_data.m_dualWieldable;
		} }
		public DamageType DamageType { get {
			return m_data.m_damageType;
		} }

		[SerializeField] private Transform m_muzzle;

		protected bool m_ready = true;
		/// <summary>
		/// Rounds currently loaded, spent by ConsumeAmmo in magazine mode. It can exceed the
		/// magazine size by the owner's ExtraBulletsMod.
		/// </summary>
		private int m_loadedAmmoCount;
		/// <summary>
		/// Reserve rounds outside the magazine. Magazine mode draws from this during reloads;
		/// non-magazine mode spends it directly when firing.
		/// </summary>
		private int m_totalAmmoCount;
		[SerializeField] private Data m_data;
		private bool m_reloading;
		protected float m_reloadStartTime;
		protected float m_reloadTotalTime = 1f;
		private float m_audibleSqrDistance;

		/// <summary>
		/// Incremented once per shotgun blast, so every pellet of that blast carries the same id;
		/// other damage types never change it.
		/// </summary>
		private int m_batchId;
		/// <summary>
		/// Spread in degrees used in place of the weapon's own spread while the owner is blind.
		/// </summary>
		const float BLIND_SPREAD = 45f;

		private Coroutine m_drawSoundCoroutine;
		private Coroutine m_reloadCoroutine;

		/// <summary>
		/// The bonus is added only when the magazine holds exactly its base size. Example: magazine
		/// 6 and ExtraBulletsMod 2 gives 8 loaded. Calling SetOwner again then adds nothing,
		/// because 8 no longer equals 6.
		/// </summary>
		public virtual void SetOwner(Character owner) {
			m_owner = owner;
			if (m_owner != null && m_owner.ExtraBulletsMod > 0 && m_loadedAmmoCount == m_data.m_magazineSize) {
				m_loadedAmmoCount += m_owner.ExtraBulletsMod;
			}
		}

		public Character GetOwner() {
			return m_owner;
		}

		protected virtual void Awake() {
			// reset ammo in case of restart
			m_loadedAmmoCount = m_data.m_magazineSize;
			// The reserve is the starting ammo less the first magazine. Example: starting 30 with
			// magazine 6 gives 6 loaded and 24 in reserve.
			m_totalAmmoCount = m_data.m_startingAmmo - m_data.m_magazineSize;

			m_audibleSqrDistance = m_data.m_audibleRange * m_data.m_audibleRange;

			m_animator = GetComponentInChildren<WeaponAnimator>();
			// Requires a WeaponAnimator on this object or a child. Without one, the Init call
			// throws.
			m_animator.Init(this);
		}

		// returns false if it failed to fire
		public virtual bool Fire() {
			// Also returns false when the shot is refused but an auto reload starts instead.
			if (m_ready && !m_reloading) {
				if (ConsumeAmmo()) {
					if(m_data.m_damageType == DamageType.Shotgun) {
						m_batchId++;
					}
					for (int proj = 0; proj < m_data.m_numberOfProjectiles; proj++) {
						CreateProjectile();
					}
					// The cooldown starts only after every projectile has been launched, and it
					// clears m_ready until the interval passes.
					StartCoroutine(ShootDelay());
					PlayEffects();
					NotifyCharacters();
					return true;
				} else {
					if (m_autoReload) {
						// Auto reload needs either some ammo in reserve or infinite magazines, the
						// same test Reload applies.
						if (m_totalAmmoCount > 0 || m_data.m_infiniteMagazines) {
							m_reloadCoroutine = StartCoroutine(Reload());
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the loaded count directly rather than calling ConsumeAmmo, so this check does not
		/// consult the infinite-ammo or magazine flags.
		/// </summary>
		public bool CanFire() {
			return m_ready && !m_reloading && m_loadedAmmoCount > 0;
		}

		/// <summary>
		/// Compares against the base magazine size, without the owner's ExtraBulletsMod.
		/// </summary>
		public virtual bool CanReload() {
			return m_loadedAmmoCount < m_data.m_magazineSize;
		}

		/// <summary>
		/// The m_reloading guard prevents a second coroutine reference from replacing the first.
		/// Reload itself also returns early when nothing can be loaded.
		/// </summary>
		public virtual void ManualReload() {
			if (!m_reloading) {
				m_reloadCoroutine = StartCoroutine(Reload());
			}
		}

		/// <summary>
		/// The flag has to be cleared here, because stopping the coroutine skips the line that
		/// would reset it. In per-bullet mode, rounds already loaded stay loaded.
		/// </summary>
		public virtual void CancelReload() {
			if (m_reloadCoroutine != null) {
				StopCoroutine(m_reloadCoroutine);
				m_reloadCoroutine = null;
			}
			m_reloading = false;
		}

		/// <summary>
		/// Aims from the owner's centre at its target's centre, so the owner must have a target.
		/// The shot is flattened to the ground plane, turned by a random angle within ±spread
		/// around the up axis, and launched from the muzzle.
		/// </summary>
		private void CreateProjectile() {
			// get pooled projectile
			Projectile proj = WeaponHandler.Instance.GetUsableProj(m_data.m_projectileType);

			// setting owner
			proj.m_shooter = m_owner;

			// calculate direction
			Vector3 bulletDir = m_owner.GetTarget().GetCenter() - m_owner.GetCenter();
			bulletDir.y = 0;
			// Example: m_spread 10 with a bullet-spread multiplier of 1.5 gives a random yaw
			// between -15 and 15 degrees. A blind owner always gets ±45 degrees.
			float spread = m_owner.IsBlind ? BLIND_SPREAD : m_data.m_spread * m_owner.GetBulletSpread();
			bulletDir = Quaternion.AngleAxis(Random.Range(-spread, spread), Vector3.up) * bulletDir;

			// set transform
			proj.transform.position = GetMuzzle();

			// assign bullet params
			proj.m_damage = m_data.m_damage;
			proj.m_damageType = m_data.m_damageType;
			proj.m_speed = m_data.m_projectileSpeed;
			proj.m_damageFalloff = m_data.m_damageFalloff;
			proj.m_penetrationForce = m_data.m_penetrativeForce;
			// Shared by all pellets of one shotgun blast; SetLastBatchKill compares these ids.
			proj.m_batchId = m_batchId;

			// test hit for early bulleted transform collision
			proj.TestHit(m_owner.GetCenter(), bulletDir);

			// fire bullet
			proj.Fire();
		}
		/// <summary>
		/// The muzzle position with height zeroed, used both to place projectiles and to place
		/// weapon audio.
		/// </summary>
		public Vector3 GetMuzzle()
		{
			Vector3 pos = m_muzzle.position;
			pos.y = 0;
			return pos;
		}
		/// <summary>
		/// Audio goes through the handler's pooled sources, so a sound keeps playing if this weapon
		/// is destroyed.
		/// </summary>
		private void PlayEffects() {
			// play audio in handler because needs to persist after destroy
			WeaponHandler.Instance.PlayAudio(this, AudioHelper.Random(m_data.m_firingAudio));

			// The cock sound is scheduled only when the flag is set and a clip is assigned, so
			// weapons without one skip the timer.
			if (m_data.m_cockAfterShot && m_data.m_cockAudio != null) {
				// Schedule cock audio
				Game.Time.SetTimer(m_data.m_cockSoundDelay, () => {
					WeaponHandler.Instance.PlayAudio(this, m_data.m_cockAudio);
				}, null, false);
			}

			//play shooting effects
			WeaponHandler.Instance.SpawnEffect(EffectType.Gunshot, m_muzzle.position, m_muzzle.rotation);
		}

		/// <summary>
		/// Characters strictly inside the audible radius of this transform hear the shot. The
		/// owner, dead characters and characters without a Controller are skipped. Example: range
		/// 10 means a squared distance below 100.
		/// </summary>
		private void NotifyCharacters() {
			List<Character> characters = Database<Character>.Dump();
			foreach (var character in characters) {
				if (character == m_owner) continue;
				if (character.IsDead) continue;
				if (character.Controller == null) continue;
				if (m_audibleSqrDistance > (transform.position - character.GetPosition()).sqrMagnitude) {
					character.Controller.HearShot(m_owner, transform.position);
				}
			}
		}

		/// <summary>
		/// Works in three modes. Infinite ammo always succeeds and spends nothing. Magazine mode
		/// spends a loaded round. Otherwise a reserve round is spent. It returns false without
		/// changing anything when the relevant count is zero.
		/// </summary>
		public bool ConsumeAmmo()
		{
			bool result = true;
			if (m_data.m_infiniteAmmo == false)
			{
				if (m_data.m_usesMagazines == true)
				{
					if (m_loadedAmmoCount > 0)
					{
						m_loadedAmmoCount -= 1;
						result = true;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					if (m_totalAmmoCount > 0)
					{
						m_totalAmmoCount -= 1;
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			else
			{
				result = true;
			}
			return result;
		}
		private IEnumerator ShootDelay() {
			m_ready = false;
			// Example: interval 0.5 with FiringSpeedMod 2 gives 0.25 seconds before the weapon is
			// ready again.
			yield return new WaitForSeconds(m_data.m_fireInterval / m_owner.FiringSpeedMod);
			m_ready = true;
		}

		/// <summary>
		/// Sets m_reloading for the whole coroutine and clears it only on normal completion.
		/// Progress reporting reads m_reloadStartTime and m_reloadTotalTime from here.
		/// </summary>
		private IEnumerator Reload() {
			if (m_reloading) {
				yield break;
			}

			// A weapon with an empty reserve and finite magazines cannot refill.
			if (m_totalAmmoCount > 0 || m_data.m_infiniteMagazines) {
				m_reloading = true;
				m_reloadStartTime = Game.Time.GetGameTime();
				float reloadTime = GetReloadSpeed();

				if (!m_data.m_loadPerBullet) {
					m_reloadTotalTime = reloadTime;
					WeaponHandler.Instance.PlayAudio(this, AudioHelper.Random(m_data.m_loadAudio));
					// The owner is told the full duration so it can drive its own reload
					// presentation.
					m_owner.OnLoadRevolver(reloadTime);
					// wait reload
					yield return new WaitForSeconds(reloadTime);

					// Tops the magazine up, keeping the rounds still loaded; finite magazines load
					// no more than the reserve holds.
					int ammoToLoad = m_data.m_magazineSize + m_owner.ExtraBulletsMod - m_loadedAmmoCount;
					// Example: magazine 6, extra 2 and 3 loaded gives 5 to load. With 4 in reserve
					// only 4 load, leaving the reserve at 0. Infinite magazines load all 5 without
					// spending reserve.
					ammoToLoad = m_data.m_infiniteMagazines ? ammoToLoad : Mathf.Min(ammoToLoad, m_totalAmmoCount);

					m_totalAmmoCount -= m_data.m_infiniteMagazines ? 0 : ammoToLoad;
					m_loadedAmmoCount += ammoToLoad;
				} else {
					// Splits the reload into loading time and a final recock. Example: 2 s gives
					// 1.5 s loading and 0.5 s recock. Example: 0.8 s gives 0.4 s and 0.4 s.
					float allottedLoadingSoundTime = reloadTime > 1f ? reloadTime - 0.5f : reloadTime * 0.5f;
					float reloadRecockTime = reloadTime - allottedLoadingSoundTime;

					int magazineSize = m_data.m_magazineSize + m_owner.ExtraBulletsMod;
					// Per-round time is based on a full magazine, so a partial reload is shorter.
					// Example: 1.5 s over 6 rounds is 0.25 s each, and loading 2 rounds plus a 0.5
					// s recock totals 1.0 s.
					float timePerBullet = allottedLoadingSoundTime / magazineSize;
					int bulletsToReload = m_data.m_infiniteMagazines ? magazineSize - m_loadedAmmoCount : Mathf.Min(magazineSize - m_loadedAmmoCount, m_totalAmmoCount);

					m_reloadTotalTime = bulletsToReload * timePerBullet + reloadRecockTime;

					// Counts update after each wait, so if the reload is cancelled midway, rounds
					// already loaded are kept.
					while (bulletsToReload > 0) {
						WeaponHandler.Instance.PlayAudio(this, AudioHelper.Random(m_data.m_loadAudio));
						m_owner.OnLoadBullet(timePerBullet);
						yield return new WaitForSeconds(timePerBullet);
						// Each round loaded comes out of the reserve, unless magazines are infinite.
						m_loadedAmmoCount++;
						m_totalAmmoCount -= m_data.m_infiniteMagazines ? 0 : 1;
						bulletsToReload--;
					}

					WeaponHandler.Instance.PlayAudio(this, m_data.m_cockAudio);
					yield return new WaitForSeconds(reloadRecockTime);
				}

				// Reached only after the waits finish. When the reserve is empty and magazines are
				// finite, the flag is never set at all.
				m_reloading = false;
			}
		}

		/// <summary>
		/// Elapsed game time over the total reload time. Example: started at 10, total 2, now 11
		/// gives 0.5. The result is not clamped, so it keeps rising once the reload has ended.
		/// </summary>
		public float GetReloadProgress() {
			return (Game.Time.GetGameTime() - m_reloadStartTime) / m_reloadTotalTime;
		}

		public float GetReloadTotalTime() {
			return m_reloadTotalTime;
		}

		public virtual float GetDrawTime() {
			return m_data.m_drawTime;
		}

		public virtual float GetHolsterTime() {
			return m_data.m_holsterTime;
		}

		public virtual void OnDrawn() {
			m_animator.OnDrawn();
		}

		public virtual void OnHolstered() {
			m_animator.OnHolstered();
		}

		/// <summary>
		/// Example: base 2 s, ReloadTimeMod 0.8 and dexterity multiplier 1.25 give 2.0 s.
		/// </summary>
		private float GetReloadSpeed() {
			return m_data.m_reloadSpeed * m_owner.ReloadTimeMod * m_owner.GetDexterityMultiplier();
		}

		public virtual string GetName() {
			return m_data.m_name;
		}

		public virtual int GetAmmo() {
			return m_loadedAmmoCount;
		}

		public virtual int GetMagazineSize() {
			return m_data.m_magazineSize;
		}

		/// <summary>
		/// The low-ammo threshold grows with magazine size. A magazine of 10 or more uses 4, 6 to 9
		/// uses 2, and smaller uses 1. Example: magazine 6 with 2 loaded is low.
		/// </summary>
		public virtual bool IsAmmoLow() {
			int magazineSize = m_data.m_magazineSize;
			int thresholdSize = 1;

			if (magazineSize >= 10) {
				thresholdSize = 4;
			} else if (magazineSize >= 6) {
				thresholdSize = 2;
			}

			return m_loadedAmmoCount <= thresholdSize;
		}

		public virtual float GetIdealSqrRange() {
			return m_data.m_idealRange * m_data.m_idealRange;
		}

		public virtual float GetMaxRange() {
			return m_data.m_maxRange;
		}

		public virtual float GetMaxSqrRange() {
			return m_data.m_maxRange * m_data.m_maxRange;
		}

		/// <summary>
		/// The cock sound falls at half the draw time. Example: a 1 s draw plays the cock sound
		/// after 0.5 s.
		/// </summary>
		public virtual void PlayDrawSounds(float drawTime) {
			m_drawSoundCoroutine = StartCoroutine(DrawSounds(drawTime * 0.5f));
		}

		public virtual void PlayHolsterSounds(float holsterTime) {
			WeaponHandler.Instance.PlayAudio(this, m_data.m_holsterAudio);
		}

		private IEnumerator DrawSounds(float cockDelay) {
			WeaponHandler.Instance.PlayAudio(this, m_data.m_drawAudio);
			yield return new WaitForSeconds(cockDelay);
			WeaponHandler.Instance.PlayAudio(this, m_data.m_cockAudio);
		}

		/// <summary>
		/// Stops only the pending cock sound. The draw sound has already been handed to a pooled
		/// source and keeps playing.
		/// </summary>
		public virtual void CancelDrawSounds() {
			if (m_drawSoundCoroutine != null) {
				StopCoroutine(m_drawSoundCoroutine);
			}
		}

		private int m_lastBatchKill = 0;

		/// <summary>
		/// Reporting the same batch id twice in a row unlocks the achievement. Any other id just
		/// becomes the remembered one.
		/// </summary>
		public void SetLastBatchKill(int batchId) {
			if (m_lastBatchKill == batchId) {
				SteamAchievements.Unlock(SteamAchievements.AVIAN_TWIN);
			} else {
				m_lastBatchKill = batchId;
			}
		}
	}
}
