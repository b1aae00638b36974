/*
 * Runs one in-game character: its identity, movement, vision, weapon handling, health, money and
 * perks, all behind one Unity component. Awake registers the character in the database and the
 * visibility system. Init must then be called to fill its stats from a Profile and an optional
 * CharacterSave; Update does nothing but log until Init has finished. Each frame the player view
 * override is handled first, even while paused. After that, vision, combat, movement, perks and
 * the shadow are updated, but only while the character is not dead or playing dead. Damage goes
 * through ApplyDamage, which records attackers and stats and, at zero health, credits the killer,
 * drops money and calls Die. Weapon draw and holster run on Game.Time timers whose ids are kept so
 * they can be cancelled and their progress read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Pathfinding;

namespace Boomtown
{
    [RequireComponent(typeof(CharacterAnimator))]
	[RequireComponent(typeof(Inventory))]
	public class Character : MonoBehaviour, IDatabaseObject
	{
		/// <summary>
		/// Used by GetSortedDepth as depth = 1 - z / 256, so an object at z = 128 sorts to 0.5.
		/// </summary>
		public const float Depth = 1f;
		public const float DepthPerUnit = 1f / 256f;
		/// <summary>
		/// Shared by every character and read through Height and HalfHeight.
		/// </summary>
		private static float m_height = 0.75f;
		
		/// <summary>
		/// Either is only meaningful in a profile; Init replaces it with a random Male or Female.
		/// </summary>
		public enum Gender
		{
			Male,
			Female,
			Either
		}

		[System.Serializable]
		public class Name
		{
			[SerializeField] private string m_first;
			[SerializeField] private string m_last;
			[SerializeField] private string m_nick;

			public string First { get { return m_first; } set { m_first = value; } }
			public string Last { get { return m_last; } set { m_last = value; } }
			public string Nick { get { return m_nick; } set { m_nick = value; } }

			/// <summary>
			/// Builds "First ‘Nick’ Last", or "First Last" when the nickname is null or empty.
			/// </summary>
			public string GetFullName() {
				string name = m_first;
				if (!string.IsNullOrEmpty(m_nick)) {
					name += " ‘" + m_nick + "’";
				}
				name += " " + m_last;
				return name;
			}

			/// <summary>
			/// Prefers the nickname and falls back to the first name.
			/// </summary>
			public string GetShortName() {
				if (!string.IsNullOrEmpty(m_nick)) {
					return m_nick;
				}
				return m_first;
			}
		}

		/// <summary>
		/// Set only on the last line of Init; Update logs and returns until then.
		/// </summary>
		private bool m_initialized = false;
		private Pathfinding m_pathfinding;
        private CharacterAnimator m_animator;
		private Inventory m_inventory;
		[SerializeField] private Voice m_voice;

		private SphereCollider m_collision;
		private Rigidbody m_rigidbody;

		[SerializeField] private Transform m_vision;
		[SerializeField] private CharacterSelection m_selection;
		[SerializeField] private Camera m_fovCamera;
		[SerializeField] private CharacterClickbox m_clickbox;
		[SerializeField] private LineRenderer m_fovOverrideLine;

		/// <summary>
		/// Every CharacterLOSSource in the children; EnableLOS and EnableFOV split them by whether
		/// the source is a CharacterFOVSource.
		/// </summary>
		private List<CharacterLOSSource> m_losSources;
		private CharacterFOVSource m_fovSource;
		private CharacterLOSHider m_losHider;
		private CharacterLOSVisInfo m_visInfo;

		/// <summary>
		/// Assigned in Awake, so it exists before Init runs.
		/// </summary>
		private ID<Character> m_id;

		/// <summary>
		/// Radius of the footstep noise that UpdateMovement emits every frame the character is
		/// moving.
		/// </summary>
		private float m_footstepRange = 2f;
		[SerializeField] private SoundEffect m_takeCoverSFX;
		[SerializeField] private SoundEffect m_drinkSFX;

		// FOW
		private float m_visionTurnSpeed = 5f;

		// Shadow sprite
		[SerializeField] private SpriteRenderer m_shadow;

		[SerializeField] private Ghost m_ghost;
		[SerializeField] private ParticleSystem m_healFX;
		[SerializeField] private ParticleSystem m_adrenalineFX;

		// Perks
		private Dictionary<string, Perk> m_perks = new Dictionary<string, Perk>();

		// movement
		private float m_walkSpeed;
		/// <summary>
		/// Also the divisor in GetSpeedScale, so running at full speed reads as 1.
		/// </summary>
		private float m_runSpeed;

		private Transform m_usePoint = null;
		private bool m_moving = false;
		private bool m_running = false;

		/// <summary>
		/// These are squared distances: 0.1 is about 0.32 units, and ImmediateSqrDistance of 9 is 3
		/// units.
		/// </summary>
		private const float AtPositionMaxSqrDistance = 0.1f;
		private const float InteractSqrDistance = 0.1f;
		private const float PatrolSqrDistance = 1f;
		private const float ImmediateSqrDistance = 3 * 3;
		
		/// <summary>
		/// Squared displacement over one frame; m_speed turns it into units per second. Both are
		/// only refreshed while m_moving is set.
		/// </summary>
		private float m_sqrSpeed;
		private float m_speed;
		private Vector3 m_lastFramePosition;

		/// <summary>
		/// OnArrival and OnNearArrival are one-shot: OnMove replaces them, and the Notify methods
		/// clear them after firing.
		/// </summary>
		public event System.Action OnArrival;
		public event System.Action OnNearArrival;

		// events
		public event System.Action OnDeath;
		public event System.Action OnPossessed;
		public event System.Action OnHit;
		public event System.Action<Character, Character> OnKill;
		public event System.Action<Weapon> OnReceiveWeapon;
		public event System.Action OnEmpty;
		public event System.Action OnNameChanged;

		// diving
		private const float m_divingSeconds = 0.2f;
		private bool m_diving;

		// chairs
		private Seat m_seat;
		/// <summary>
		/// Horizontal look direction (y forced to 0). It is used instead of the path direction
		/// whenever m_viewOverrideSet is true.
		/// </summary>
		private Vector3 m_viewOverride = Vector3.zero;
		private bool m_viewOverrideSet = false;

		// combat
		[SerializeField] private RangeFinder m_rangeFinder;
		[SerializeField] private ArcFinder m_arcFinder;
		[SerializeField] private LineFinder m_lineFinder;

		/// <summary>
		/// Trait ranges for Lerp. Health goes from 100 to 200. The dexterity multiplier falls from
		/// 1 at zero dexterity to 0.5 at full. Spread falls from 2 to 1 as accuracy rises. Evasion
		/// goes from 0 to 0.5.
		/// </summary>
		private const int MIN_HEALTH = 100;
		private const int MAX_HEALTH = 200;
		private const float MIN_DEXTERITY = 1f;
		private const float MAX_DEXTERITY = 0.5f;
		private const float MIN_SPREAD = 1f;
		private const float MAX_SPREAD = 2f;
		public const float MIN_EVASION = 0f;
		public const float MAX_EVASION = 0.5f;
		
		private Character m_target;

		/// <summary>
		/// Timer ids from Game.Time; 0 means no timer is pending.
		/// </summary>
		private uint m_drawTimerId = 0;
		private uint m_holsterTimerId = 0;

		/// <summary>
		/// Game time until which IsBlind stays true.
		/// </summary>
		private float m_blindUntil;

		// money
		public Pickup m_moneyPickup;
		private int m_money;

		// health
		private bool m_dead;
		private bool m_playingDead;
		private int m_health;
		private int m_maxHealth;
		private Vector3 m_killingImpulse;
		/// <summary>
		/// Id of the timer that stops the heal particles, or 0 when none is running.
		/// </summary>
		private uint m_healOffTimer;
		/// <summary>
		/// Total damage each dealer has done to this character, used to decide lone kills and
		/// assists.
		/// </summary>
		public Dictionary<Character, int> m_attackers = new Dictionary<Character, int>();

		// threat level
		private const float m_killSpreeInterval = 3f;
		/// <summary>
		/// Time of the previous kill, used by GiveKill to decide whether the current spree
		/// continues.
		/// </summary>
		private float m_lastKillTime;
		private int m_currentKillSpree;

		// elixir
		private const float ELIXIR_DRINK_TIME = 2f;
		/// <summary>
		/// Points healed by one elixir, given one per tick.
		/// </summary>
		private const int ELIXIR_HEAL = 80;
		/// <summary>
		/// Heal ticks given so far by the elixir coroutine; GetElixirProgress divides it by
		/// ELIXIR_HEAL.
		/// </summary>
		private int m_elixirProgress;

		public static float Height { get { return m_height; } }
		public static float HalfHeight { get { return m_height * 0.5f; } }
		/// <summary>
		/// Always null; serves as a named "no character" value.
		/// </summary>
		public static Character Invalid { get { return null; } }
		public static float StandardViewDistance { get { return 15f; } }
		public static float StandardViewSqrDistance { get { return 15f * 15f; } }
		public static float StandardPerceiveSqrDistance { get { return 10f * 10f; } }
		public static float MaxCoverSeekSqrDistance { get { return 6f * 6f; } }

		/// <summary>
		/// Starts at StandardViewDistance in Init and grows through AddVisionRange.
		/// </summary>
		public float ViewDistance { get; private set; }
		public float ViewSqrDistance { get; private set; }

		public bool Visible { get; set; }

        public Name m_name { get; private set; }
		public Gender m_gender { get; private set; }
		public Occupation m_occupation { get; private set; }
		public Appearance m_appearance { get; private set; }
		public bool m_leftHanded { get; private set; }
		public CharacterSave m_save { get; private set; }
		public CharacterController Controller { get; set; }
		/// <summary>
		/// These casts give null when the controller is of the other kind or is missing.
		/// </summary>
		public AIController AIController { get { return Controller as AIController; } }
		public PlayerController PlayerController { get { return Controller as PlayerController; } }
		/// <summary>
		/// Only the Madame occupation gets a cap in Init; AdjustThreatLevel applies it.
		/// </summary>
		public bool HasMaxThreatLevel { get; private set; }
		public ThreatLevel MaxThreatLevel { get; private set; }
		public RangeFinder RangeFinder { get { return m_rangeFinder; } }
		public ArcFinder ArcFinder { get { return m_arcFinder; } }
		public LineFinder LineFinder { get { return m_lineFinder; } }

		/// <summary>
		/// The profile sets base stats first. Draw speed is inverted into seconds, so a speed of 2
		/// gives 0.5 s, and evasiveness and accuracy are percentages turned into fractions, so 40
		/// gives 0.4. Without a save, dexterity stays 0, which gives a dexterity multiplier of 1.
		/// </summary>
		public void Init(Profile profile, CharacterSave save = null)
		{
			// Assimilate profile to character.
			m_occupation = profile.m_occupation;
			SetMaxHealth(profile.m_health);
			m_money = profile.m_money;
			m_walkSpeed = profile.m_walkSpeed;
			m_runSpeed = profile.m_runSpeed;
			m_drawSeconds = 1f / profile.m_drawSpeed;
			m_evasiveness = profile.m_evasiveness * 0.01f;
			m_dexterity = 0f;
			m_accuracy = profile.m_accuracy * 0.01f;

			// With a save, gender and name come from it, and AppropriateTraits replaces the
			// profile's health, accuracy, dexterity and evasion.
			if (save != null) {
				m_save = save;
				m_gender = save.m_gender;
				GiveName(m_save.m_name);
				AppropriateTraits(save);
			} else {
				m_gender = profile.m_gender;
				if (m_gender == Gender.Either) {
					m_gender = RandomGender();
				}
				GiveName(Game.NameGenerator.Generate(m_gender));
			}

			// Components are looked up here, before OccupationFactory.Load and the animator and
			// voice Init calls, which run on this character.
			m_pathfinding = GetComponent<Pathfinding>();
			m_animator = GetComponent<CharacterAnimator>();
			m_inventory = GetComponent<Inventory>();
			m_collision = GetComponent<SphereCollider>();
			m_rigidbody = GetComponent<Rigidbody>();
			m_losSources = GetComponentsInChildren<CharacterLOSSource>().ToList();
			m_fovSource = GetComponentInChildren<CharacterFOVSource>();
			m_losHider = GetComponent<CharacterLOSHider>();
			m_visInfo = GetComponent<CharacterLOSVisInfo>();

			OccupationFactory.Load(this);

			// A new appearance is generated only when there is no save; otherwise the saved one is
			// reused.
			m_appearance = save == null ? Game.AppearanceGenerator.Generate(m_occupation, m_gender) : save.m_appearance;
			m_animator.Init(this, m_appearance);
			m_leftHanded = m_appearance.m_leftHanded;
			m_shadow.sprite = m_appearance.m_bodySprites[0];

			m_voice.Init(this);

			if (m_occupation == Occupation.Madame) {
				HasMaxThreatLevel = true;
				MaxThreatLevel = ThreatLevel.Suspicious;
			}

			ViewDistance = StandardViewDistance;
			ViewSqrDistance = StandardViewSqrDistance;

			// InitMods must run before LoadDifficulty, because LoadDifficulty may overwrite
			// FiringSpeedMod and rescale the max health already set above.
			InitMods();
			LoadDifficulty();

			m_selection.Init(this);
			// Seeds the position so the first moving frame measures speed from here and not from a
			// stale value.
			m_lastFramePosition = transform.position;
			m_initialized = true;
		}

		public void Possessed()
		{
			if (OnPossessed != null) {
				OnPossessed();
			}
		}

		public void SetSave(CharacterSave save)
		{
			m_save = save;
		}

		public static Gender RandomGender()
		{
			// Random.value above 0.5 gives 0 (Male), anything else gives 1 (Female); Either is
			// never produced.
			int genderNumber = Random.value > 0.5f ? 0 : 1;
			return (Gender)genderNumber;
		}
		public void GiveName(Name name)
		{
			m_name = name;
		}

		/// <summary>
		/// Runs before Init, so the id and visibility registration exist for characters that are
		/// not yet initialized.
		/// </summary>
		void Awake()
		{
			m_id = Database<Character>.Register(this);
			Game.CharacterVisibility.Register(this);
		}

		/// <summary>
		/// Unregisters from visibility and then destroys the GameObject; the call with an argument
		/// resolves to Unity's Object.Destroy.
		/// </summary>
		public void Destroy()
		{
			Game.CharacterVisibility.Unregister(this);
			Destroy(gameObject);
		}

		void Update()
		{
			UpdateAlways();

			// UpdateAlways runs before this pause check so a player's view override keeps turning
			// while time is paused.
			if (Game.Time.IsPaused()) {
				return;
			}

			if (!m_initialized) {
				Debug.Log(gameObject.name + "'s Character component is not initialized");
				return;
			}

			if (!IsApparentlyDead) {
				UpdateVision();
				UpdateCombat();
				UpdateMovement();
				UpdatePerks();
				UpdateShadow();
			}
		}

		/// <summary>
		/// Only acts for player-owned characters with a view override. It uses unscaled time so it
		/// works while game time is paused.
		/// </summary>
		void UpdateAlways()
		{
			if (m_viewOverrideSet && IsPlayerOwned()) {
				Quaternion rotation = Quaternion.LookRotation(m_viewOverride);
				m_fovOverrideLine.transform.rotation = rotation;
				RotateVision(m_viewOverride, Time.unscaledDeltaTime);
			}
		}
		
		/// <summary>
		/// Debug overlay shown only in debug builds with combat debugging on. It names the current
		/// target in white, yellow when firing without controller approval, and red when firing
		/// with approval.
		/// </summary>
		void OnGUI()
		{
			if (!Debug.isDebugBuild || !Game.IsDebugging(Game.DebugCategory.Combat)) {
				return;
			}

			Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position);
			// Screen space has its origin at the bottom left and GUI space at the top left, so y
			// is flipped.
			screenPos.y = Camera.main.pixelHeight - screenPos.y;
			GUILayout.BeginArea(new Rect(screenPos.x - 80, screenPos.y + 5, 160, 100));

			string label = string.Empty;

			if (IsWeaponDrawn && m_target != null) {
				GUI.color = Color.white;

				if (IsFiring) {
					GUI.color = !Controller.ApprovesFire() ? Color.yellow : Color.red;
				}

				label += m_target.m_name.First;
				GUILayout.Box(label);
			}

			GUILayout.EndArea();
		}

		/// <summary>
		/// Moves the transform's y to the sorted depth; for example z = 2 with no adjustment gives
		/// y = 1 - 2/256 = 0.9921875.
		/// </summary>
		public static void SortObjectToDepth(Transform transform, float adjustment = 0f)
		{
			Vector3 v;
			float depth = GetSortedDepth(transform.position);
			v = transform.position;
			v.y = depth + adjustment;
			transform.position = v;
		}

		public static float GetSortedDepth(Vector3 position)
		{
			return Depth - position.z * DepthPerUnit;
		}

		/// <summary>
		/// Truncates x and negates the truncated y; a position (3.7, -2.4) gives Tile(3, 2).
		/// </summary>
		public Tile GetCurrentTilePosition()
		{
			return new Tile((int)transform.position.x, -(int)transform.position.y);
		}

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		public Vector3 GetCenter()
		{
			// Adds the sphere collider's local center offset straight onto the world position.
			return transform.position + m_collision.center;
		}

		public float GetDistance(Character other)
		{
			return (GetPosition() - other.GetPosition()).magnitude;
		}

		public float GetSqrDistance(Character other)
		{
			return (GetPosition() - other.GetPosition()).sqrMagnitude;
		}

		public Transform GetSpriteTransform()
		{
			return m_animator.GetSpriteTransform();
		}

		public Sprite GetAvatar()
		{
			if (m_animator == null) {
				return null;
			}
			return m_animator.GetAvatar();
		}

		public ID<Character> GetID() { return m_id; }
		public bool IsPlayerOwned()
		{
			return Controller != null && Controller.IsPlayerController;
		}

		/// <summary>
		/// Only Money and Health rewards have an effect; other reward types are ignored.
		/// </summary>
		public void GiveReward(Pickup.Reward reward, int amount)
		{
			switch (reward)
			{
				case Pickup.Reward.Money:
					m_money += amount;
					break;

				case Pickup.Reward.Health:
					Heal(amount);
					break;
			}
		}

		public void ForceRotation(Quaternion rotation)
		{
			m_pathfinding.ForceRotation(rotation);
			m_vision.rotation = rotation;
		}

		/// <summary>
		/// Tells every other live character with a controller that is hostile to the emitter and
		/// within range to hear the noise. With range 2, a listener 1.5 units away (squared 2.25,
		/// under 4) hears it. A null or dead emitter reaches no one.
		/// </summary>
		public static void EmitNoise(Character emitter, Vector3 position, float range)
		{
			var characters = Database<Character>.Dump();
			foreach (var character in characters) {
				if (character == emitter) {
					continue;
				}
				if (character.Controller == null) {
					continue;
				}
				if (emitter == null) {
					continue;
				}
				if (character.IsDead || emitter.IsDead) {
					continue;
				}
				if (!character.IsHostileTo(emitter)) {
					continue;
				}
				if (Vector3.SqrMagnitude(position - character.GetPosition()) > (range * range)) {
					continue;
				}
				character.Controller.HearNoise(position);
			}
		}

		public void PlayVoice(Voice.Type type)
		{
			m_voice.Play(type);
		}

		// Game state
		public bool HasEscaped { get; set; }
		
		public bool IsObjective { get; private set; }
		public void SetObjective(bool value)
		{
			this.IsObjective = value;
		}

		public bool ForceFriendlyObjective { get; set; }

		public void NotifyNameChange()
		{
			if (OnNameChanged != null) {
				OnNameChanged();
			}
		}

		/// <summary>
		/// Walk speed is used only when a weapon is drawn and the character is not running.
		/// Friendly characters get the gameplay speed bonus on top.
		/// </summary>
		void UpdateMovement()
		{
			if (m_moving) {
				float speed = !m_running && IsWeaponDrawn ? m_walkSpeed : m_runSpeed;
				
				if (this.IsFriendly) {
					speed += Game.Instance.GameplayMods.m_speedBonus;
				}

				// A moving neighbor ahead of our direction (dot > 0) slows us. Lerp clamps its
				// factor, so a neighbor 0.5 units ahead scales speed by 0.875, and one 1 unit or
				// more ahead leaves it unchanged. Several neighbors compound.
				if (m_neighbors.Count > 0) {
					foreach (Character neighbor in m_neighbors) {
						if (neighbor.IsMoving) {
							Vector3 direction = neighbor.GetPosition() - GetPosition();
							direction.y = 0f;
							float distance = direction.magnitude;

							direction.Normalize();
							Vector3 velocity = GetVelocity();
							velocity.y = 0f;
							velocity.Normalize();
							float dot = Vector3.Dot(direction, velocity);
							if (dot > 0) {
								// They're in the way.
								speed *= Mathf.Lerp(0.75f, 1f, distance);
							}
						}
					}
				}

				m_pathfinding.speed = speed;

				Vector3 currentFramePosition = transform.position;
				m_sqrSpeed = (currentFramePosition - m_lastFramePosition).sqrMagnitude;
				m_speed = Mathf.Sqrt(m_sqrSpeed) / Time.deltaTime;
				m_lastFramePosition = currentFramePosition;

				// Footsteps are emitted every moving frame, so hostile characters nearby hear the
				// character as long as it moves.
				EmitNoise(this, currentFramePosition, m_footstepRange);

			}
		}

		/// <summary>
		/// True only with a target that the visibility system reports as inside this character's
		/// FOV.
		/// </summary>
		public bool IsAimingAtTarget()
		{
			return m_target != null && Game.CharacterVisibility.HasFOV(this, m_target);
		}

		public float GetSpeed()
		{
			return m_speed;
		}

		public Vector3 GetVelocity()
		{
			return m_pathfinding.GetLastDirection();
		}

		/// <summary>
		/// For example, a FOV speed scale of 1, a path speed of 2 and a run speed of 4 give 0.5.
		/// </summary>
		public float GetSpeedScale() {
			return m_pathfinding.LastFOVSpeedScale * m_pathfinding.speed / m_runSpeed;
		}

		public bool IsMoving { get { return m_moving; } }
		public Facing GetFacing()
		{
			return m_animator.GetFacing();
		}

		public void SetUsePoint(Transform usePoint)
		{
			m_usePoint = usePoint;
		}

		public Transform GetUsePoint()
		{
			return m_usePoint;
		}

		/// <summary>
		/// Fires the arrival callback once and drops it, then marks the character as stopped even
		/// when no callback was set.
		/// </summary>
		public void NotifyArrival()
		{
			if (OnArrival != null) {
				OnArrival();
				OnArrival = null;
			}
			m_moving = false;
		}
		public void NotifyNearArrival()
		{
			if (OnNearArrival != null) {
				OnNearArrival();
				OnNearArrival = null;
			}
		}
		/// <summary>
		/// True within about 0.32 units of the point.
		/// </summary>
		public bool IsAtPosition(Vector3 worldPos)
		{
			Game.Log(Game.DebugCategory.Movement, this, "Arrived");
			return (GetPosition() - worldPos).sqrMagnitude <= AtPositionMaxSqrDistance;
		}
		public bool IsAtPosition(Tile tilePos)
		{
			return IsAtPosition(Tile.TileToWorld(tilePos));
		}
		public bool IsWithinInteractRange(Vector3 worldPos)
		{
			return (GetPosition() - worldPos).sqrMagnitude <= InteractSqrDistance;
		}
		public bool IsWithinInteractRange(Tile tilePos)
		{
			return IsWithinInteractRange(Tile.TileToWorld(tilePos));
		}
		public bool IsWithinPatrolRange(Vector3 worldPos)
		{
			return (GetPosition() - worldPos).sqrMagnitude <= PatrolSqrDistance;
		}
		/// <summary>
		/// A null target counts as out of range; otherwise the target must be within 3 units.
		/// </summary>
		public bool IsWithinImmediateRange(Character target)
		{
			return target != null && (GetPosition() - target.GetPosition()).sqrMagnitude <= ImmediateSqrDistance;
		}
		public void TryPath(Vector3 destination, bool forceDestination, System.Action successCallback)
		{
			m_pathfinding.TryPath(destination, forceDestination, successCallback);
		}
		
		/// <summary>
		/// Refused while playing dead. It stands the character up and resets running, so OnRun must
		/// set running after calling this. The near-arrival threshold is 0.5 beyond the end
		/// distance. The view override survives only if the player set it this same frame. Any
		/// callbacks left from an earlier move are discarded.
		/// </summary>
		public void OnMove(System.Action arrival = null, System.Action nearArrival = null, float distance = AtPositionMaxSqrDistance)
        {
			if (m_playingDead) {
				return;
			}

			GetUp();
			
			m_running = false;
			m_pathfinding.endReachedDistance = distance;
			m_pathfinding.m_nearTargetDistance = distance + 0.5f;
			m_pathfinding.m_nearTarget = false;

			if (this.PlayerController == null || !this.PlayerController.IsViewOverrideSetThisFrame) {
				m_viewOverrideSet = false;
			}

			m_moving = true;
			Game.Log(Game.DebugCategory.Movement, this, "Moved at " + Time.realtimeSinceStartup);
			OnArrival = null;
			if (arrival != null) {
				OnArrival += arrival;
			}
			OnNearArrival  = null;
			if (nearArrival != null) {
				OnNearArrival += nearArrival;
			}
        }

		/// <summary>
		/// Calls OnMove first because OnMove clears m_running.
		/// </summary>
		public void OnRun(System.Action arrivalCallback = null, float distance = AtPositionMaxSqrDistance)
		{
			OnMove(arrivalCallback, null, distance);
			m_running = true;
			m_animator.OnRaiseHands();
		}

		// Neighbors
		private List<Character> m_neighbors = new List<Character>();
		/// <summary>
		/// UpdateMovement reads this list to slow the character behind moving neighbors.
		/// </summary>
		public void OnNeighborDetected(Character neighbor)
		{
			m_neighbors.Add(neighbor);
		}

		public void OnNeighborUndetected(Character neighbor)
		{
			m_neighbors.Remove(neighbor);
		}

		/// <summary>
		/// The built flee path is used only when it is longer than 3 units; the hands go up either
		/// way.
		/// </summary>
		public void Flee(Vector3 dangerPos)
		{
			int spread = 20;
			FleePath fleePath = FleePath.Construct(GetPosition(), dangerPos, spread * 1000);
			if (fleePath.GetTotalLength() > 3f) {
				fleePath.aimStrength = 1f;
				fleePath.spread = 10000;
				m_pathfinding.ForcePath(fleePath);
				m_running = true;
			}
			m_animator.OnRaiseHands();
		}

		public void EndFlee()
		{
			m_running = false;
			m_animator.OnLowerHands();
		}

		public void RaiseHands()
		{
			m_animator.OnRaiseHands();
		}

		public void LowerHands()
		{
			m_animator.OnLowerHands();
		}

		public bool IsDiving { get { return m_diving; } }
		/// <summary>
		/// A 0.2 s sequence on Game.Time timers. Movement is blocked and the view turns to the
		/// landing point. At 0.1 s the window breaks. At 0.2 s movement resumes, the old cover is
		/// left, the node is optionally taken as cover, a player's destination marker is cleared
		/// and the callback runs.
		/// </summary>
		public void DiveThroughWindow(CoverNode node, System.Action callback = null, bool takeCover = true)
		{
			ClearPath();
			Cover cover = node.GetCover();

			m_diving = true;

			m_pathfinding.canMove = false;
			Vector3 startPosition = GetPosition();
			Vector3 endPosition = node.GetUsePosition();

			m_animator.OnDive(endPosition - startPosition);
			SetViewTarget(endPosition);
			float sequenceDuration = m_divingSeconds;

			Game.Time.SetTimer(sequenceDuration * 0.5f,
			                   () => {
								cover.GetWindow().Break(this);
			});

			Game.Time.SetTimer(sequenceDuration,
			                   () => {
				m_pathfinding.canMove = true;
				m_diving = false;

				Controller.LeaveCover();

				if (takeCover) {
					Controller.TakeCover(node);
				}

				PlayerController playerController = Controller as PlayerController;
				if (playerController != null) {
					playerController.ClearDestinationMarker();
				}

				if (callback != null) {
					callback();
				}
			},
			                   elapsed => {
				// Each tick moves the character linearly; 0.05 s elapsed gives 25% of the way from
				// start to landing.
				float progress = elapsed / sequenceDuration;
				Vector3 position = Vector3.Lerp(startPosition, endPosition, progress);
				transform.position = position;
			});
		}

		public void PlayTakeCoverFoley()
		{
			m_takeCoverSFX.Play();
		}

		public void ContinueMoving()
		{
			m_pathfinding.canMove = true;
		}

		public void PauseMoving()
		{
			m_pathfinding.canMove = false;
		}

		public void StopMoving()
		{
			ClearPath();
		}

		/// <summary>
		/// Clears the path and the moving flag, which stops footstep noise and speed updates.
		/// </summary>
		public void ClearPath()
		{
			m_pathfinding.ClearPath();
			m_moving = false;
		}

		// Chairs
		public Seat Seat { get { return m_seat; } }
		public void SitDown(Seat seat)
		{
			m_seat = seat;
		}

		/// <summary>
		/// Releases the seat if one is held; called by OnMove so moving always stands the character
		/// up.
		/// </summary>
		public void GetUp()
		{
			if (m_seat != null) {
				m_seat.Release(this);
			}
		}

		public bool IsSitting { get { return m_seat != null; } }

		// View control
		public void SetViewTarget(Vector3 viewPosition)
		{
			// The override is stored as the flat direction from the vision transform to the point,
			// not as the point itself.
			m_viewOverride = viewPosition - m_vision.position;
			m_viewOverride.y = 0f;
			m_viewOverrideSet = true;
		}

		public void SetViewDirection(Vector3 viewDirection)
		{
			m_viewOverride = viewDirection;
			m_viewOverride.y = 0f;
			m_viewOverrideSet = true;
		}

		public void ClearView()
		{
			m_viewOverrideSet = false;
		}

		public bool HasViewOverride()
		{
			return m_viewOverrideSet;
		}

		/// <summary>
		/// Looks along the override if one is set, otherwise along the last path direction.
		/// </summary>
		void UpdateVision()
		{
			float deltaTime = Time.deltaTime;
			if (m_viewOverrideSet) {
				RotateVision(m_viewOverride, deltaTime);
			} else {
				RotateVision(m_pathfinding.GetLastDirection(), deltaTime);
			}
		}

		/// <summary>
		/// A zero direction is skipped, since it has no rotation to look along. Otherwise the view
		/// slerps by 5 × deltaTime of the remaining angle (0.1 at 0.02 s) with pitch and roll
		/// removed, and snaps once within 1 degree.
		/// </summary>
		void RotateVision(Vector3 direction, float deltaTime)
		{
			if (direction == Vector3.zero) {
				return;
			}
			direction.y = 0f;

			Quaternion rotation = m_vision.rotation;
			Quaternion lookRotation = Quaternion.LookRotation(direction);
			if (Quaternion.Angle(rotation, lookRotation) > 1f) {
				rotation = Quaternion.Slerp(rotation, lookRotation, m_visionTurnSpeed * deltaTime);
				Vector3 rotationEuler = rotation.eulerAngles;
				rotationEuler.z = 0f;
				rotationEuler.x = 0f;
				rotation = Quaternion.Euler(rotationEuler);
			} else {
				rotation = lookRotation;
			}

			m_vision.rotation = rotation;
		}

		public void ForceVisionRotation(Vector3 direction)
		{
			m_vision.rotation = Quaternion.LookRotation(direction);
		}

		public Quaternion GetVisionRotation()
		{
			return m_vision.rotation;
		}

		public Vector3 GetVisionPosition()
		{
			return m_vision.position;
		}

		public Vector3 GetVisionDirection()
		{
			return m_vision.forward;
		}

		public void SetFOVColor(Color color)
		{
			m_fovSource.MaskColor = color;
		}

		public Color PerkFOVColor { get; private set; }

		/// <summary>
		/// Sets the FOV camera's angle and range, the fade and the color, and marks a perk FOV as
		/// active.
		/// </summary>
		public void SetFOVSettings(float angle, float range, float distanceFade, Color color)
		{
			m_fovCamera.fieldOfView = angle;
			m_fovCamera.farClipPlane = range;
			m_fovSource.DistanceFade = distanceFade;
			PerkFOVColor = color;
			HasPerkFOV = true;
		}

		/// <summary>
		/// SetFOVSettings sets HasPerkFOV, so it is cleared again after applying the defaults.
		/// </summary>
		public void DefaultFOVSettings()
		{
			SetFOVSettings(90f, 15f, 0.15f, Color.clear);
			HasPerkFOV = false;
		}

		public int GetInventoryAvailableCapacity()
		{
			return m_inventory.GetAvailableCapacity();
		}

		public bool IsInventoryFull()
		{
			return m_inventory.GetAvailableCapacity() == 0;
		}

		public bool TakeItem(ID<Item> itemID)
		{
			return m_inventory.TakeItem(itemID);
		}

		public bool TakeItemMaxCount(ID<Item> itemID)
		{
			return m_inventory.TakeItemMaxCount(itemID);
		}

		public Inventory.DropItemResult DropItem(Item.Type type)
		{
			return m_inventory.DropItem(type);
		}

		public bool HoldItem(Item.Type type)
		{
			return m_inventory.HoldItem(type);
		}

		public ID<Item> TransferItem(Item.Type type, int count)
		{
			return m_inventory.TransferItem(type, count);
		}

		public bool HasItem(Item.Type type)
		{
			return m_inventory.HasItem(type);
		}

		// Combat
		public float m_accuracy { get; private set; }
		public float m_evasiveness { get; private set; }
		public float m_dexterity { get; private set; }

		/// <summary>
		/// A saved health of 50 gives Lerp(100, 200, 0.5) = 150. The other percentages are clamped
		/// to 0..1.
		/// </summary>
		void AppropriateTraits(CharacterSave save)
		{
			SetMaxHealth(Mathf.RoundToInt(Mathf.Lerp(MIN_HEALTH, MAX_HEALTH, save.m_health * 0.01f)));
			m_accuracy = Mathf.Clamp01(save.m_accuracy * 0.01f);
			m_dexterity = Mathf.Clamp01(save.m_dexterity * 0.01f);
			m_evasiveness = Mathf.Clamp01(save.m_evasion * 0.01f);
		}

		/// <summary>
		/// A dexterity of 0.5 gives 0.75, shortening draw and holster times by a quarter.
		/// </summary>
		public float GetDexterityMultiplier()
		{
			return Mathf.Lerp(MIN_DEXTERITY, MAX_DEXTERITY, m_dexterity);
		}

		/// <summary>
		/// An accuracy of 0.25 gives a spread multiplier of 1.75.
		/// </summary>
		public float GetBulletSpread()
		{
			// multiplier (smaller is better accuracy)
			return Mathf.Lerp(MAX_SPREAD, MIN_SPREAD, m_accuracy);
		}

		/// <summary>
		/// An evasiveness of 0.4 gives a 0.2 evasion chance.
		/// </summary>
		public float GetEvasionChance()
		{
			return Mathf.Lerp(MIN_EVASION, MAX_EVASION, m_evasiveness);
		}

        public Weapon Weapon { get; private set; }
		public Weapon DualWeapon { get; private set; }
        public bool IsWeaponDrawn { get; private set; }
        public bool IsWeaponBeingDrawn { get; private set; }
        public bool IsWeaponBeingHolstered { get; private set; }
        /// <summary>
        /// True only when the weapon is neither drawn nor in the middle of being drawn or
        /// holstered.
        /// </summary>
        public bool IsWeaponHolstered { get { return !IsWeaponDrawn && !IsWeaponBeingDrawn && !IsWeaponBeingHolstered; } }
		public bool IsFiring { get; private set; }
		public bool IsInCombat { get { return IsWeaponDrawn && !IsWeaponBeingHolstered && !IsApparentlyDead; } }
        public bool IsReloading { get { return Weapon != null && Weapon.IsReloading; } }
		public bool IsUsingPerk { get; set; }
		public Perk CurrentPerk { get; set; }
		public bool HasPerkFOV { get; set; }

		public float m_drawSeconds { get; private set; }

		/// <summary>
		/// A shot needs a weapon, a target, a drawn weapon, the firing flag and controller
		/// approval. A shot that leaves zero ammo raises OnEmpty.
		/// </summary>
		void UpdateCombat()
		{
			// Fire weapon.
			if (Weapon != null && m_target != null && IsWeaponDrawn && IsFiring && Controller.ApprovesFire()) {
				if (Weapon.Fire()) {
					m_animator.OnWeaponFired();
					if (Weapon.GetAmmo() == 0) {
						NotifyEmptyWeapon();
					}
				}
			}
		}

		public int GetAmmo()
		{
			return Weapon.GetAmmo();
		}

		public bool IsAmmoLow()
		{
			return Weapon.IsAmmoLow();
		}

		public int GetMagazineSize()
		{
			return Weapon.GetMagazineSize();
		}

		public void DropWeapon()
		{
			Weapon.SetOwner(null);
			Weapon.transform.SetParent(null);
		}

		/// <summary>
		/// The weapon is parented at the character's origin, then one of three cases applies. A
		/// ProxyWeapon is used as is. A dual-wieldable weapon on a dual-wielding character is
		/// wrapped in a new ProxyWeapon object. Any other weapon goes in the hand that matches
		/// handedness. FOV range and OnReceiveWeapon use the weapon that was passed in, not the
		/// proxy.
		/// </summary>
		public void GiveWeapon(Weapon weapon)
		{			
			weapon.transform.SetParent(transform);
			weapon.transform.localPosition = Vector3.zero;

			if (weapon is ProxyWeapon) {
				Weapon = weapon;
				weapon.transform.SetParent(transform);
				ProxyWeapon proxyWeapon = weapon as ProxyWeapon;
				m_animator.HoldLeft(proxyWeapon.LeftWeapon);
				m_animator.HoldRight(proxyWeapon.RightWeapon);
				m_animator.SetWeaponHand(CharacterAnimator.WeaponHand.Both);
			} else if (DualWields && weapon.IsDualWieldable) {
				GameObject proxyObject = new GameObject("Proxy Weapon");
				proxyObject.transform.SetParent(transform);
				
				ProxyWeapon proxyWeapon = proxyObject.AddComponent<ProxyWeapon>();
				proxyWeapon.Init(weapon);

				Weapon = proxyWeapon;
				m_animator.HoldLeft(proxyWeapon.LeftWeapon);
				m_animator.HoldRight(proxyWeapon.RightWeapon);
				m_animator.SetWeaponHand(CharacterAnimator.WeaponHand.Both);
				
			} else {
				Weapon = weapon;
				if (m_leftHanded) {
					m_animator.HoldLeft(Weapon);
					m_animator.SetWeaponHand(CharacterAnimator.WeaponHand.Left);
				} else {
					m_animator.HoldRight(Weapon);
					m_animator.SetWeaponHand(CharacterAnimator.WeaponHand.Right);
				}
			}
			Weapon.SetOwner(this);
			m_fovCamera.farClipPlane = weapon.GetMaxRange();
			if (OnReceiveWeapon != null) {
				OnReceiveWeapon(weapon);
			}
		}

		/// <summary>
		/// Needs m_save, and finds the manifest agent with the same id; its weapon index selects
		/// the name of the weapon to spawn.
		/// </summary>
		public void GiveSpawnWeapon()
		{
			Manifest.Agent agentEntry = Frontend.Manifest.m_agents.Find(agent => agent.m_id == m_save.m_id);
			string weaponName = Outfit.WeaponNames[agentEntry.m_weapon];
			GiveWeapon(Game.Spawn.Weapon(weaponName, GetPosition()));
		}

		public void StartFiring()
		{
			IsFiring = true;
		}

		public void StopFiring()
		{
			IsFiring = false;
		}

		/// <summary>
		/// Ignored while busy or unarmed. The draw timer sets the drawn state when it completes;
		/// until then, IsWeaponBeingDrawn keeps IsBusy true.
		/// </summary>
		public void DrawWeapon()
		{
			if (IsBusy || Weapon == null) {
				return;
			}

			if (!IsWeaponDrawn && !IsWeaponBeingDrawn) {
				IsWeaponBeingDrawn = true;
				
				float seconds = GetCalculatedDrawSeconds();

				Weapon.PlayDrawSounds(seconds);
				m_drawTimerId = Game.Time.SetTimer(seconds, () => {
					Weapon.OnDrawn();
					IsWeaponDrawn = true;
					IsWeaponBeingDrawn = false;
					m_drawTimerId = 0;
				});
			}
		}

		void AimWeapon()
		{
			if (m_target == null) {
				return;
			}
			
			Vector3 direction = m_target.GetCenter() - Weapon.transform.position;
			direction.y = 0f;
		}

		/// <summary>
		/// Ignored while busy. A drawn weapon starts the holster timer, which clears the drawn
		/// state when it finishes.
		/// </summary>
		public void HolsterWeapon()
		{
			if (IsBusy) {
				return;
			}

			if (IsWeaponDrawn && !IsWeaponBeingHolstered) {
				IsWeaponBeingHolstered = true;

				float seconds = GetCalculatedHolsterSeconds();
				
				Weapon.PlayHolsterSounds(seconds);
				m_holsterTimerId = Game.Time.SetTimer(seconds, () => {
					Weapon.OnHolstered();
					IsWeaponDrawn = false;
					IsWeaponBeingHolstered = false;
					m_holsterTimerId = 0;
				});
			} else if (IsWeaponBeingDrawn) {
				Game.Time.CancelTimer(m_drawTimerId);
				IsWeaponBeingDrawn = false;
			}
		}

		public void ReloadWeapon()
		{
			if (IsBusy) {
				return;
			}

			if (Weapon != null && Weapon.CanReload()) {
				Weapon.ManualReload();
			}
		}

		/// <summary>
		/// Stops any pending draw or holster timer and any reload, leaving the weapon in its
		/// previous state.
		/// </summary>
		public void CancelAction()
		{
			if (IsWeaponBeingDrawn) {
				Game.Time.CancelTimer(m_drawTimerId);
				Weapon.CancelDrawSounds();
				IsWeaponBeingDrawn = false;
			}
			if (IsWeaponBeingHolstered) {
				Game.Time.CancelTimer(m_holsterTimerId);
				IsWeaponBeingHolstered = false;
			}
			if (IsReloading) {
				Weapon.CancelReload();
			}
		}

		/// <summary>
		/// Character draw seconds × weapon draw time × dexterity multiplier; for example 0.5 × 1.2
		/// × 0.75 = 0.45 s.
		/// </summary>
		public float GetCalculatedDrawSeconds()
		{
			return m_drawSeconds * Weapon.GetDrawTime() * GetDexterityMultiplier();
		}

		/// <summary>
		/// Unlike drawing, holster time ignores the profile's draw speed.
		/// </summary>
		public float GetCalculatedHolsterSeconds()
		{
			return Weapon.GetHolsterTime() * GetDexterityMultiplier();
		}
        
		/// <summary>
		/// With 0.15 s left of 0.45 s, progress is about 0.67.
		/// </summary>
		public float GetDrawProgress()
		{
			return 1f - (Game.Time.GetTimerRemaining(m_drawTimerId) / GetCalculatedDrawSeconds());
		}

		public float GetHolsterProgress()
		{
			return 1f - (Game.Time.GetTimerRemaining(m_holsterTimerId) / GetCalculatedHolsterSeconds());
		}

        /// <summary>
        /// Busy blocks drawing, holstering and reloading; it covers draw, holster, reload, elixir
        /// drinking and diving.
        /// </summary>
        public bool IsBusy { get { return IsPerformingAction || m_diving; } }
		public bool IsPerformingAction { get { return IsWeaponBeingDrawn || IsWeaponBeingHolstered || IsReloading || IsDrinkingElixir; } }

		/// <summary>
		/// Setting the same target does nothing. A new non-null target is told it is being fired
		/// upon only if the weapon is drawn and firing.
		/// </summary>
		public void SetTarget(Character target)
		{
			if (m_target == target) {
				return;
			}

			if (IsWeaponDrawn && target != null && IsFiring) {
				target.OnFiredUpon(this);
			}

			m_target = target;
		}

		void OnFiredUpon(Character shooter)
		{
			if (Controller != null) {
				Controller.FiredUpon(shooter);
			}
		}

		public Character GetTarget()
		{
			return m_target;
		}

		public List<CharacterLOSSource> GetLOSSources()
		{
			return m_losSources;
		}

		/// <summary>
		/// Hides or shows every LOS source except the FOV ones.
		/// </summary>
		public void EnableLOS(bool value)
		{
			m_losSources.ForEach(source => {
				if (!(source is CharacterFOVSource)) {
					source.m_hidden = !value;
				}
			});
		}

		public void EnableFOV(bool value)
		{
			m_losSources.ForEach(source => {
				if (source is CharacterFOVSource) {
					source.m_hidden = !value;
				}
			});
		}

		public void EnableFOVLines(bool value)
		{
			m_fovOverrideLine.enabled = value;
		}

		public void EnableLOSHider(bool value)
		{
			m_losHider.enabled = value;
		}

		public CharacterLOSVisInfo GetVisInfo()
		{
			return m_visInfo;
		}

		/// <summary>
		/// Caps the perceived level at MaxThreatLevel using the enum's order; uncapped characters
		/// pass it through.
		/// </summary>
		public ThreatLevel AdjustThreatLevel(ThreatLevel perceived)
		{
			if (!HasMaxThreatLevel) {
				return perceived;
			}

			return MaxThreatLevel >= perceived ? perceived : MaxThreatLevel;
		}

		/// <summary>
		/// Rules are checked in order. A bribed AI is never hostile to friendly characters, and two
		/// friendly characters are never hostile. Law and outlaw are hostile both ways, as are
		/// bartender and outlaw. Otherwise two characters are hostile only when exactly one of them
		/// is player-owned.
		/// </summary>
		public bool IsHostileTo(Character other)
		{
			if (AIController != null && AIController.IsBribed && other.IsFriendly) {
				return false;
			}

			if (IsFriendly && other.IsFriendly) {
				return false;
			}
			
			if ((AIController != null && AIController.IsLaw()) && (other.m_occupation == Occupation.Outlaw)) {
				return true;
			}
			if ((m_occupation == Occupation.Outlaw) && (other.AIController != null && other.AIController.IsLaw())) {
				return true;
			}
			if ((m_occupation == Occupation.Bartender) && (other.m_occupation == Occupation.Outlaw)) {
				return true;
			}
			if ((m_occupation == Occupation.Outlaw) && (other.m_occupation == Occupation.Bartender)) {
				return true;
			}
			return IsPlayerOwned() != other.IsPlayerOwned();
		}

		public bool IsHostileToPlayer()
		{
			return AIController != null && !AIController.IsBribed && AIController.IsHostileToPlayer();
		}

		public bool IsFriendly { get; set; }
		
		public bool IsLaw { get { return AIController != null && AIController.IsLaw(); } }
		
		/// <summary>
		/// While diving, the full evasion chance applies. While moving, the chance scales with
		/// speed over walk speed and is capped at 0.5: speed 4, walk 2 and chance 0.2 give 0.4.
		/// Standing still never evades.
		/// </summary>
		public bool TryEvade()
		{
			if (m_diving) {
				return Random.value <= GetEvasionChance();
			} else if (m_moving) {
				float factor = Mathf.Clamp(GetSpeed() / m_walkSpeed * GetEvasionChance(), 0f, MAX_EVASION);
				return Random.value <= factor;
			}
			return false;
		}
		public bool IsBlind { get { return m_blindUntil > Game.Time.GetGameTime(); } }

		/// <summary>
		/// Blindness only ever extends; a shorter duration never cuts an existing one. The target
		/// is dropped.
		/// </summary>
		public void Blind(float duration)
		{
			m_blindUntil = Mathf.Max(m_blindUntil, Game.Time.GetGameTime() + duration);
			SetTarget(null);
		}

		public int GetMoney()
		{
			return m_money;
		}

		public void GiveMoney(int amount)
		{
			m_money += amount;
		}

		public void TakeMoney(int amount)
		{
			m_money -= amount;
		}

		/// <summary>
		/// Spawns one pickup at ground level holding all the money and zeroes the balance. Nothing
		/// happens with no money or no pickup prefab.
		/// </summary>
		public void DropMoney()
		{
			if (m_money > 0 && m_moneyPickup != null) {
				Pickup pickup = Instantiate(m_moneyPickup);
				if (m_occupation == Occupation.Banker) {
					pickup.SetFromBanker();
				}
				Vector3 position = transform.position;
				position.y = 0f;
				pickup.transform.position = position;
				pickup.m_amount = m_money;
				m_money = 0;
			}
		}
		public bool IsFullHealth { get { return m_health >= m_maxHealth; } }
		public int GetHealth()
		{
			return m_health;
		}

		public int GetMaxHealth()
		{
			return m_maxHealth;
		}

		/// <summary>
		/// Also refills current health, so every call leaves the character at full health.
		/// </summary>
		public void SetMaxHealth(int health)
		{
			m_health = health;
			m_maxHealth = health;
		}

		/// <summary>
		/// After the game ends, nothing happens. A dead character only takes the impulse. Damage is
		/// scaled by DamageReductionMod and capped at remaining health, so attacker and stat
		/// records hold damage actually taken: 30 at 0.5 with 10 health left records 10. With the
		/// Deathless debug flag, health stays at 0 and OnHit fires instead of death.
		/// </summary>
		public void ApplyDamage(int damage, Vector3 impulse, Character dealer, DamageType type, int batchId = 0)
		{
			if (Game.IsGameEnded) {
				return;
			}

			m_voice.Play(Voice.Type.Hit);

			// already dead
			if (m_dead) {
				ApplyKillingImpulse(impulse);
				return;
			}

			if (damage <= 0) {
				return;
			}

			damage = Mathf.RoundToInt(damage * DamageReductionMod);
			damage = System.Math.Min(damage, m_health);

			// record attackers
			if (dealer != null) {
				if (m_attackers.ContainsKey(dealer)) {
					m_attackers[dealer] += damage;
				} else {
					m_attackers.Add(dealer, damage);
				}
			}

			// stats
			Game.Stats.RecordDamageReceived(this, damage);
			if (dealer != null) {
				Game.Stats.RecordDamageDealt(dealer, damage);
			}

			m_health -= damage;
			if (m_health <= 0 && !Game.Instance.DebugFlags.Deathless) {
				m_health = 0;

				if (dealer != null) {
					dealer.GiveKill(this);
					
					bool dealerIsInCover = dealer.Controller != null && dealer.Controller.IsInCover();
					bool dealerIsAlone = m_attackers.Count == 1;
					// A kill counts as unwitnessed when no player-owned character is in the
					// victim's FOV.
					HashSet<Character> fovChars = Game.CharacterVisibility.WhoAreInFOV(this);
					bool noWitnesses = fovChars.All(c => !(c.IsPlayerOwned()));
					Game.Stats.RecordKill(dealer, this, type, dealer.GetSqrDistance(this), dealerIsInCover, dealerIsAlone, noWitnesses);

					if (!dealerIsAlone) {
						// Assistance stat:
						Character assister = m_attackers.FirstOrDefault(kvp => kvp.Value == m_attackers.Values.Max()).Key;
						if (assister != dealer) {
							Game.Stats.RecordAssist(assister);
						}
					}

					if (dealer.IsPlayerOwned() && batchId > 0) {
						dealer.Weapon.SetLastBatchKill(batchId);
					}
				}

				m_killingImpulse = impulse;

				// Money drops before Die. The impulse comes after Die, which makes sure a
				// non-kinematic rigidbody exists.
				DropMoney();
				Die ();
				ApplyKillingImpulse(impulse);
			} else {
				if (OnHit != null) {
					OnHit();
				}
			}
		}

		/// <summary>
		/// Ignored for the dead; health is capped at max.
		/// </summary>
		public void Heal(int points)
		{
			if (m_dead) {
				return;
			}
			m_health = System.Math.Min(m_health + points, m_maxHealth);
			StartHealFX();
		}

		/// <summary>
		/// A heal while the particles are running restarts the 0.5 s stop timer, so rapid heals
		/// such as elixir ticks keep one effect playing.
		/// </summary>
		void StartHealFX()
		{
			if (m_healOffTimer != 0) {
				Game.Time.CancelTimer(m_healOffTimer);
				m_healOffTimer = Game.Time.SetTimer(0.5f, StopHealFX);
			} else {
				m_healOffTimer = Game.Time.SetTimer(0.5f, StopHealFX);
				m_healFX.Play();
			}
		}

		void StopHealFX()
		{
			m_healOffTimer = 0;
			m_healFX.Stop();
		}

		public void StartAdrenalineFX()
		{
			m_adrenalineFX.Play();
		}

		public void StopAdrenalineFX()
		{
			m_adrenalineFX.Stop();
		}

		/// <summary>
		/// Turns off movement, selection, clicking and FOV. LOS stays on only when this was the
		/// last player death. A ragdoll rigidbody is added if missing. OnDeath fires before the
		/// controller is unpossessed. The ghost appears after 0.5 s.
		/// </summary>
		void Die()
		{
			m_dead = true;

			// Dump shadow
			HideShadow();
			
			StopMoving();
			SetTarget(null);
			m_pathfinding.enabled = false;
			m_selection.Disable();
			m_clickbox.gameObject.SetActive(false);
			EnableFOV(false);
			
			if (!Game.PlayerInput.WasLastPlayerDeath(this)) {
				m_losSources.ForEach(los => los.enabled = false);
				EnableLOS(false);
				EnableLOSHider(true);
			}
			EnableFOVLines(false);
			Game.PlayerInput.Unmark(this);

			// Record manifest
			if (IsPlayerOwned() && m_save != null) {
				Game.Stats.RecordDeath(this);
			}

			// Activate ragdoll
			if (m_rigidbody == null) {
				m_rigidbody = gameObject.AddComponent<Rigidbody>();
			}
			m_rigidbody.drag = 10f;
			m_rigidbody.angularDrag = 1000f;
			m_rigidbody.isKinematic = false;

			if (OnDeath != null) {
				OnDeath();
			}

			if (Controller != null) {
				Controller.Unpossess();
			}
			m_voice.Play(Voice.Type.Death);

			m_animator.OnDeath();
			Game.Time.SetTimer(0.5f,
			                   () => {
								   m_ghost.gameObject.SetActive(true);
								   m_ghost.Init(this);
			});
		}

		/// <summary>
		/// Looks dead without setting m_dead: Update skips its subsystems through IsApparentlyDead,
		/// and OnMove refuses to move, until ReturnToLife.
		/// </summary>
		public void PlayDead()
		{
			m_playingDead = true;

			HideShadow();

			StopMoving();
			SetTarget(null);
			EnableFOV(false);
			EnableFOVLines(false);
			m_voice.Play(Voice.Type.Death);

			m_animator.OnPlayDead();
		}

		public void ReturnToLife()
		{
			m_voice.Play(Voice.Type.Bribed);

			m_playingDead = false;

			ShowShadow();
		}

		void UpdateShadow()
		{
			if (Visible) {
				ShowShadow();
			} else {
				HideShadow();
			}
		}

		void HideShadow()
		{
			m_shadow.enabled = false;
		}

		void ShowShadow()
		{
			m_shadow.enabled = true;
			m_shadow.material.SetFloat("_HSkew", 0.75f);
		}

		public bool IsDead { get { return m_dead; } }
		public bool IsPlayingDead { get { return m_playingDead; } }
		public bool IsApparentlyDead { get { return m_dead || m_playingDead; } }
		public Vector3 GetKillingImpulse()
		{
			return m_killingImpulse;
		}

		void ApplyKillingImpulse(Vector3 impulse)
		{
			m_rigidbody.AddForce(impulse);
		}
		
		/// <summary>
		/// A kill within 3 s of the previous one extends the spree and records it. Kills at 10, 12
		/// and 16 s give 1, then 2 (recorded), then a reset to 1 after the 4 s gap.
		/// </summary>
		public void GiveKill(Character victim)
		{
			if (OnKill != null) {
				OnKill(this, victim);
			}
			if (m_currentKillSpree > 0 && Game.Time.GetGameTime() - m_lastKillTime < m_killSpreeInterval) {
				m_currentKillSpree += 1;
				Game.Stats.RecordKillSpree(this, m_currentKillSpree);
			} else {
				m_currentKillSpree = 1;
			}
			m_lastKillTime = Game.Time.GetGameTime();
		}

		public void NotifyEmptyWeapon()
		{
			if (OnEmpty != null) {
				OnEmpty();
			}
		}

		public void OnLoadBullet(float timePerBullet)
		{
			m_animator.OnLoadBullet(timePerBullet);
		}

		public void OnLoadRevolver(float reloadTime)
		{
			StartCoroutine(LoadRevolverScript(reloadTime));
		}

		/// <summary>
		/// Six bullet animations, each about a sixth of the reload time (0.2 s for 1.2 s). The loop
		/// stops as soon as the reload is no longer running.
		/// </summary>
		IEnumerator LoadRevolverScript(float reloadTime)
		{
			float timePerBullet = reloadTime * 0.1667f;
			for (int bullet = 0; bullet < 6; ++bullet) {
				if (!IsReloading) {
					break;
				}
				m_animator.OnLoadBullet(timePerBullet);
				yield return new WaitForSeconds(timePerBullet);
			}
		}

		public List<Perk> Perks { get { return m_perks.Values.ToList(); } }

		/// <summary>
		/// Dictionary.Add throws if a perk of the same name is already held.
		/// </summary>
		public void GivePerk(string perk)
		{
			m_perks.Add(perk, PerkFactory.Create(perk, this));
		}

		/// <summary>
		/// Returns an empty string for a perk this character does not hold.
		/// </summary>
		public string GetPerkName(Perk perk)
		{
			if (!m_perks.ContainsValue(perk)) {
				return string.Empty;
			}
			return m_perks.First(kvp => perk == kvp.Value).Key;
		}

		public bool DualWields { get; set; }
		
		public bool Ricochet { get; set; }
		
		public bool Penetration { get; set; }
		
		public bool Perceptive { get; set; }

		void UpdatePerks()
		{
			foreach (var perk in m_perks.Values) {
				perk.Update();
			}
		}
		
		public float VisionBonus { get; private set; }
		
		/// <summary>
		/// Bonuses add up, and each LOS camera's far plane grows by the same amount, so it stays in
		/// step with ViewDistance.
		/// </summary>
		public void AddVisionRange(float value)
		{
			VisionBonus += value;
			ViewDistance = StandardViewDistance + VisionBonus;
			ViewSqrDistance = ViewDistance * ViewDistance;
			m_losSources.ForEach(los => {
				los.SourceCamera.farClipPlane += value;
			});
		}
		
		/// <summary>
		/// Perks returns a new list, so refreshing iterates a copy of the dictionary values.
		/// </summary>
		public void RefreshPerks()
		{
			Perks.ForEach(perk => perk.Refresh());
		}
		
		public bool IsDrinkingElixir { get; private set; }
		
		/// <summary>
		/// Uses PlayerController for the avatar index, so the character must be player-controlled.
		/// </summary>
		public void GiveElixir()
		{
			Perk elixir = Perk_Elixir.Create(this);
			m_perks.Add(Perk_Elixir.Name, elixir);

			Game.UI.AvatarManager.AddPerk(PlayerController.GetIndex(), elixir);
		}
		
		public void DrinkElixir()
		{
			StartCoroutine(DrinkElixir_Coroutine());
		}
		
		/// <summary>
		/// Heals 1 point every 0.025 s until 80 points are given: 80 ticks, 2 s in total.
		/// IsDrinkingElixir keeps IsBusy true meanwhile.
		/// </summary>
		public IEnumerator DrinkElixir_Coroutine()
		{
			IsDrinkingElixir = true;

			m_drinkSFX.Play();
			float tick = 0.025f;
			while (m_elixirProgress < ELIXIR_HEAL)
			{
				yield return new WaitForSeconds(tick);
				Heal(1);
				m_elixirProgress++;
			}

			IsDrinkingElixir = false;
		}

		/// <summary>
		/// With 40 of 80 points healed, the progress is 0.5.
		/// </summary>
		public float GetElixirProgress()
		{
			return (float)m_elixirProgress / ELIXIR_HEAL;
		}

		/// <summary>
		/// Neutral values: multipliers of 1 and bonuses of 0.
		/// </summary>
		void InitMods()
		{
			ReloadTimeMod = 1f;
			BackShotDamageMod = 1f;
			DamageReductionMod = 1f;
			FiringSpeedMod = 1f;
			SecureTimeMod = 1f;
			CoverMod = 0;
			ExtraBulletsMod = 0;
		}

		public float ReloadTimeMod { get; set; }
		public float BackShotDamageMod { get; set; }
		public float DamageReductionMod { get; set; }
		public float FiringSpeedMod { get; set; }
		public float SecureTimeMod { get; set; }
		public int CoverMod { get; set; }
		public int ExtraBulletsMod { get; set; }

		/// <summary>
		/// Player-owned or saved characters get the friendly health scale. Hostile AI gets the
		/// hostile health scale and firing speed. Other characters keep their values. Because
		/// SetMaxHealth refills health, 150 × 1.2 gives 180 current and maximum health.
		/// </summary>
		void LoadDifficulty()
		{
			if (IsPlayerOwned() || m_save != null) {
				SetMaxHealth(Mathf.RoundToInt(m_maxHealth * Game.Difficulty.m_friendlyHealthScale)); 
			} else if ((AIController != null) && AIController.IsHostileToPlayer()) {
				SetMaxHealth(Mathf.RoundToInt(m_maxHealth * Game.Difficulty.m_hostileHealthScale));
				FiringSpeedMod = Game.Difficulty.m_hostileFiringSpeedScale;
			}
		}
	}
}
