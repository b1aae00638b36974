/*
 * Provides the scene's shared pools of projectiles, audio sources and hit or gunshot effects for
 * weapons. Start registers the singleton and fills each pool to the inspector sizes. Each Get
 * method scans its list for the first free entry and appends a new instance when none is free, so
 * pools only grow. Callers reach it through Instance, which stays null until Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
	public class WeaponHandler : MonoBehaviour {

		/// <summary>
		/// Set in Start, not Awake, so weapons must not fire before this object's Start has run.
		/// </summary>
		public static WeaponHandler Instance { get; private set; }

		/// <summary>
		/// When true, the pools survive scene loads.
		/// </summary>
		public bool dontDestroyOnLoad;

		public string playerTag;
		public string enemyTag;
		public GameObject bulletPrefab;
		public GameObject gunshotPrefab;
		public GameObject sparksPrefab;
		public GameObject bloodPrefab;
		public GameObject glassPrefab;
		public AudioSource audioSourceTemplate;
		/// <summary>
		/// Example: 0.1 gives each clip a random pitch between 0.9 and 1.1.
		/// </summary>
		[Range(0, 0.5f)] public float pitchVariation;

		/// <summary>
		/// Initial pool sizes. intlOtherFx is used for each of the four effect types, so it creates
		/// four times that many effect objects.
		/// </summary>
		public int intlBullets;
		public int intlAudio;
		public int intlOtherFx;

		List<Projectile> Bullets;
		List<AudioSource> AudioSources;
		List<GameObject> Gunshots;
		List<GameObject> Sparks;
		List<GameObject> Bleed;
		List<GameObject> Shards;

		void Start() {
			// A second handler destroys itself and leaves the first one registered.
			if (Instance != null && Instance != this) {
				Destroy(gameObject);
			} else if (Instance == null) {
				Instance = this;
			} else {
				Debug.Log("WeaponHandler initialize error");
			}

			if (dontDestroyOnLoad) {
				DontDestroyOnLoad(gameObject);
			}

			InitializeProjectiles();
			InitializeAudio();
			InitializeEffects();
		}

		#region PROJECTILE
		/// <summary>
		/// Pooled bullets are children of this object and start inactive. Inactive means available.
		/// </summary>
		private void InitializeProjectiles() {
			Bullets = new List<Projectile>();
			for (int i = 0; i < intlBullets; i++) {
				GameObject bullet = Instantiate(bulletPrefab);
				Projectile proj = bullet.GetComponent<Projectile>();
				Bullets.Add(proj);
				bullet.transform.SetParent(gameObject.transform);
				bullet.SetActive(false);
			}
		}

		/// <summary>
		/// Only ProjectileType.Bullet has a pool. The first bullet that is not active and enabled
		/// is reused. When all are busy, a new one is created, logged and added to the list.
		/// </summary>
		public Projectile GetUsableProj(ProjectileType type) {
			Projectile result = null;

			switch (type) {
				case ProjectileType.Bullet:
					for (int i = 0; i < Bullets.Count; i++) {
						if (!Bullets[i].isActiveAndEnabled) {
							result = Bullets[i];
							break;
						}
					}
					break;
				default:

					break;
			}

			if (result != null) {
				return result;
			} else {
				Debug.Log("Ran out of usable projectiles of type " + type.ToString());
				return CreateProjectile(type);
			}
		}

		private Projectile CreateProjectile(ProjectileType type) {
			Projectile result = null;

			switch (type) {
				case ProjectileType.Bullet:
					GameObject bullet = Instantiate(bulletPrefab);
					Projectile proj = bullet.GetComponent<Projectile>();
					// Added to the list, so the pool keeps the extra bullet for later shots.
					Bullets.Add(proj);
					result = proj;
					bullet.transform.SetParent(gameObject.transform);
					bullet.SetActive(false);
					break;
				default:
					break;
			}
			return result;
		}
		#endregion PROJECTILE

		#region AUDIO
		private void InitializeAudio() {
			AudioSources = new List<AudioSource>();
			for (int i = 0; i < intlAudio; i++) {
				AudioSource audio = Instantiate(audioSourceTemplate);
				audio.name = "Weapon Audio Source";
				AudioSources.Add(audio);
				audio.transform.SetParent(gameObject.transform);
			}
		}

		/// <summary>
		/// Places the sound at the weapon's muzzle with height zeroed.
		/// </summary>
		public void PlayAudio(Weapon weapon, AudioClip clip) {
			PlayAudio(weapon.GetMuzzle(), clip);
		}

		/// <summary>
		/// Reuses a pooled source each time and gives every clip its own random pitch.
		/// </summary>
		public void PlayAudio(Vector3 position, AudioClip clip) {
			AudioSource audio = GetUsableAudioSource();
			audio.clip = clip;
			audio.transform.position = position;
			audio.pitch = Random.Range(1 - pitchVariation, 1 + pitchVariation);
			audio.Play();
		}

		/// <summary>
		/// A source is free when it is not playing. The first free one in list order is taken, and
		/// the list grows by one when none is free.
		/// </summary>
		private AudioSource GetUsableAudioSource() {
			AudioSource result = null;
			for (int i = 0; i < AudioSources.Count; i++) {
				if (!AudioSources[i].isPlaying) {
					result = AudioSources[i];
					break;
				}
			}

			if (result != null) {
				return result;
			} else {
				Debug.Log("Ran out of audio sources");
				return CreateAudioSource();
			}
		}

		private AudioSource CreateAudioSource() {
			AudioSource result = Instantiate(audioSourceTemplate);
			result.name = "Weapon Audio Source";
			AudioSources.Add(result);
			result.transform.SetParent(gameObject.transform);
			// Activated explicitly so the new source can play even if the template is inactive.
			result.gameObject.SetActive(true);
			return result;
		}
		#endregion AUDIO

		#region EFFECTS

		/// <summary>
		/// Builds four separate effect pools, each filled to intlOtherFx inactive instances.
		/// </summary>
		private void InitializeEffects() {
			Gunshots = new List<GameObject>();
			Sparks = new List<GameObject>();
			Bleed = new List<GameObject>();
			Shards = new List<GameObject>();

			for (int i = 0; i < intlOtherFx; i++) {
				GameObject gs = Instantiate(gunshotPrefab);
				Gunshots.Add(gs);
				gs.transform.SetParent(gameObject.transform);
				gs.SetActive(false);
			}

			for (int i = 0; i < intlOtherFx; i++) {
				GameObject spark = Instantiate(sparksPrefab);
				Sparks.Add(spark);
				spark.transform.SetParent(gameObject.transform);
				spark.SetActive(false);
			}
			for (int i = 0; i < intlOtherFx; i++) {
				GameObject glass = Instantiate(glassPrefab);
				Shards.Add(glass);
				glass.transform.SetParent(gameObject.transform);
				glass.SetActive(false);
			}

			for (int i = 0; i < intlOtherFx; i++) {
				GameObject blood = Instantiate(bloodPrefab);
				Bleed.Add(blood);
				blood.transform.SetParent(gameObject.transform);
				blood.SetActive(false);
			}
		}

		/// <summary>
		/// Moves a free effect into place, activates it, and starts any SoundEffect or
		/// ParticleSystem on it. An effect counts as free only while inactive, so it returns to the
		/// pool only by deactivating itself.
		/// </summary>
		public void SpawnEffect(EffectType type, Vector3 pos, Quaternion rot) {
			GameObject gameObj = GetUsableEffect(type);
			gameObj.transform.position = pos;
			gameObj.transform.rotation = rot;
			gameObj.SetActive(true);
			SoundEffect sfx = gameObj.GetComponent<SoundEffect>();
			if (sfx != null) {
				sfx.Play();
			}
			ParticleSystem particle = gameObj.GetComponent<ParticleSystem>();
			if (particle != null) {
				particle.Play();
			}
		}

		/// <summary>
		/// The first entry whose own active flag is off is reused. The scan ignores the active
		/// state of parents.
		/// </summary>
		private GameObject GetUsableEffect(EffectType type) {
			GameObject result = null;
			switch (type) {
				case EffectType.Gunshot:
					for (int i = 0; i < Gunshots.Count; i++) {
						if (!Gunshots[i].activeSelf) {
							result = Gunshots[i];
							break;
						}
					}
					break;
				case EffectType.Sparks:
					for (int i = 0; i < Sparks.Count; i++) {
						if (!Sparks[i].activeSelf) {
							result = Sparks[i];
							break;
						}
					}
					break;
				case EffectType.Glass:
					for (int i = 0; i < Shards.Count; i++) {
						if (!Shards[i].activeSelf) {
							result = Shards[i];
							break;
						}
					}
					break;
				case EffectType.Blood:
					for (int i = 0; i < Bleed.Count; i++) {
						if (!Bleed[i].activeSelf) {
							result = Bleed[i];
							break;
						}
					}
					break;
				default:
					break;
			}

			if (result != null) {
				return result;
			} else {
				Debug.Log("Ran out of usable effects of type " + type.ToString());
				return CreateEffect(type);
			}
		}

		/// <summary>
		/// The new instance is appended to its pool and is not deactivated first, since SpawnEffect
		/// activates it immediately anyway.
		/// </summary>
		private GameObject CreateEffect(EffectType type) {
			GameObject result = null;
			switch (type) {
				case EffectType.Gunshot:
					GameObject gunshot = Instantiate(gunshotPrefab);
					Gunshots.Add(gunshot);
					result = gunshot;
					gunshot.transform.SetParent(gameObject.transform);
					break;
				case EffectType.Sparks:
					GameObject spark = Instantiate(sparksPrefab);
					Sparks.Add(spark);
					result = spark;
					spark.transform.SetParent(gameObject.transform);
					break;
				case EffectType.Glass:
					GameObject glass = Instantiate(glassPrefab);
					Shards.Add(glass);
					result = glass;
					glass.transform.SetParent(gameObject.transform);
					break;
				case EffectType.Blood:
					GameObject blood = Instantiate(bloodPrefab);
					Bleed.Add(blood);
					result = blood;
					blood.transform.SetParent(gameObject.transform);
					break;
				default:
					break;
			}

			return result;
		}
		#endregion EFFECTS
	}
}
