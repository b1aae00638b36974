/*
 * Base class for map zones that players capture. Each physics step, FixedUpdate empties the
 * character lists and OnTriggerStay refills them, sorting living characters into friendly, lawmen
 * and armed hostile lists. Update reads those lists: ownership rises while an armed friendly
 * stands inside with no enemies, and falls while only hostiles are present. UpdateVisuals then
 * redraws the boundary line and progress text. The first time ownership reaches 1, OnSecureEnd
 * runs GiveBonus once, plays the secured animation, records stats and queues a banner. Subclasses
 * supply four display strings and may extend GiveBonus, whose base unlocks the doors found inside
 * the box collider in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DungeonArchitect.Utils;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Boomtown
{
    /// <summary>
    /// Represents a space on the map where individuals can have control over
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public abstract class Area : MonoBehaviour
    {
        /// <summary>
        /// Only recolored, by the secured animation and its final state.
        /// </summary>
        [SerializeField]
        private TextMesh m_areaName;

        [SerializeField]
        private TMP_Text m_progressText;

        [SerializeField]
        protected AudioSource m_sfxAudio;

        [SerializeField]
        private AudioClip m_secureBeginSound;

        [SerializeField]
        private AudioClip m_secureEndSound;

        /// <summary>
        /// Taken from this GameObject in Awake without a null check, so a LineRenderer must be
        /// present before Start styles it.
        /// </summary>
        private LineRenderer m_boundary;

        /// <summary>
        /// Update clamps it to the range 0 to 1 at both ends, so IsSecured means exactly 1.
        /// </summary>
        private float m_ownership;//0.0f - 1.0

        /// <summary>
        /// Stays true once set, so losing and retaking the area replays the end sound but never the
        /// bonus, animation, stats or banner.
        /// </summary>
        private bool m_bonusGiven;

        /// <summary>
        /// Built in Start as a deferred Where over Database&lt;Door&gt;.Dump(), so the position
        /// test against the Start-time bounds runs each time GiveBonus enumerates it.
        /// </summary>
        private IEnumerable<Door> m_doors;

        private BoxCollider m_collider;

        /// <summary>
        /// The bonus text from GetBonusString fills the small white line under the heading.
        /// </summary>
        private const string SECURED_STRING = "<b>SECURED</b>\n<color=white><size=4>{0}</size></color>";
        /// <summary>
        /// P0 shows ownership as a whole-number percent, so 0.456 displays as 46.
        /// </summary>
        private const string SECURING_STRING = "<b>SECURING</b>\n<size=8>{0:P0}</size>";

        public abstract string GetNameString();

        public abstract string GetInstructionString();

        public abstract string GetBonusString();

        public abstract string GetShortBonusString();

        // Status
        public bool IsSecured
        {
            get
            {
                return m_ownership >= 1;
            }
        }

        public float Security
        {
            get
            {
                return m_ownership;
            }
        }


        // Characters that are here
        protected List<Character> m_friendly = new List<Character>();

        /// <summary>
        /// AI characters whose controller reports IsLaw. They are kept apart from other hostiles
        /// because they block capture but do not drain ownership.
        /// </summary>
        protected List<Character> m_lawmen = new List<Character>();

        /// <summary>
        /// Armed hostiles that are not law. They block capture, and they drain ownership when no
        /// friendlies are present.
        /// </summary>
        protected List<Character> m_hostile = new List<Character>();

        private Dictionary<Character, Action> m_deathHandlers = new Dictionary<Character, Action>();

        /// <summary>
        /// Base capture rate per second. With a SecureTimeMod of 1, going from 0 to 1 takes 2
        /// seconds, and losing it all to hostiles also takes 2 seconds.
        /// </summary>
        private float m_secureSpeed = 0.5f;

        protected virtual void Awake()
        {
            m_boundary = GetComponent<LineRenderer>();
        }

        /// <summary>
        /// Reads Game.AreaAssets, so the AreaAssets component must have woken first. The progress
        /// text starts out showing the instruction string, and UpdateVisuals replaces it only once
        /// ownership is above 0.
        /// </summary>
        protected virtual void Start()
        {
            // colorGradient hands out a copy, so the fixed mode is set on it and assigned back.
            Gradient gradient = m_boundary.colorGradient;
            gradient.mode = GradientMode.Fixed;
            m_boundary.colorGradient = gradient;

            m_boundary.startColor = Game.AreaAssets.NeutralColor;
            m_boundary.endColor = Game.AreaAssets.NeutralColor;

            m_boundary.material = Game.AreaAssets.BoundaryMaterial;
            m_boundary.startWidth = Game.AreaAssets.BoundaryWidth;
            m_boundary.endWidth = Game.AreaAssets.BoundaryWidth;

            m_boundary.textureMode = LineTextureMode.Tile;

            var pos = m_progressText.transform.position;
            pos.y = 2f;
            m_progressText.transform.position = pos;

            m_progressText.text = GetInstructionString();

            m_progressText.fontSize = 5;

            m_progressText.gameObject.AddComponent<BuildingName>();

            // Find and store ID's for doors that are in this area
            m_collider = GetComponent<BoxCollider>();

            var bounds = m_collider.bounds;

            m_doors = Database<Door>.Dump()
                .Where(door => bounds.Contains(door.transform.position));
        }

        protected virtual void Update()
        {
            // In tactics mode the boundary and text are always shown, the object moves to the UI
            // layer, and ownership does not change at all.
            if (Game.PlayerInput.IsInTacticsMode())
            {
                m_boundary.enabled = true;

                gameObject.layer = Game.UILayer;

                m_progressText.enabled = true;
            }
            else
            {
                gameObject.layer = Game.TouchableLayer;

                if (m_friendly.Count > 0)
                {
                    m_boundary.enabled = true;

                    // Player has to be armed and no one else can be there
                    bool canSecure =
                        m_friendly.Any(player => player.IsWeaponDrawn)
                        && m_lawmen.Count + m_hostile.Count == 0
                        && m_ownership < 1;

                    // A mix of friendlies and enemies leaves canSecure false and the decay branch
                    // unreached, so progress freezes until one side leaves.
                    if (canSecure)
                    {
                        // The begin sound and dimming play only when starting from exactly 0;
                        // resuming a partial capture skips them.
                        if (m_ownership == 0)
                        {
                            OnSecureBegin();
                        }

                        // Only the fastest friendly's SecureTimeMod counts. For example, 0.5 × 2 ×
                        // 0.02 s adds 0.02 per frame, so a mod of 2 captures in 1 second.
                        m_ownership += m_secureSpeed * m_friendly.Max(player => player.SecureTimeMod) * Time.deltaTime;

                        // Reaching or overshooting 1 is clamped to 1 and completes the capture.
                        // canSecure needs ownership below 1, so this runs once per capture.
                        if (m_ownership >= 1)
                        {
                            m_ownership = 1;

                            OnSecureEnd();
                        }
                    }
                }
                else
                {
                    // Lose ownership if there are hostiles
                    if (m_ownership > 0 && m_hostile.Count > 0)
                    {
                        // Lawmen alone never drain ownership. A fully secured area can fall from 1
                        // here, but m_bonusGiven stops a recapture from paying out again.
                        m_ownership -= m_secureSpeed * Time.deltaTime;

                        if (m_ownership < 0)
                        {
                            m_ownership = 0;
                        }
                    }

                    // The boundary is hidden only when no friendlies are inside and ownership is
                    // back at 0.
                    if (m_ownership <= 0)
                    {
                        m_boundary.enabled = false;
                    }
                    else
                    {
                        m_boundary.enabled = true;
                    }
                }
            }

            // Runs every frame, tactics mode included, so the text and texture offset always match
            // the current ownership.
            UpdateVisuals();
        }

        /// <summary>
        /// Plays the begin sound and tints the progress text with the neutral color at half alpha.
        /// </summary>
        private void OnSecureBegin()
        {
            m_sfxAudio.clip = m_secureBeginSound;

            m_sfxAudio.Play();

            var color = Game.AreaAssets.NeutralColor;
            color.a = 0.5f;

            m_progressText.color = color;
        }

        /// <summary>
        /// The end sound plays on every completion, but the guarded block runs only on the first
        /// one.
        /// </summary>
        private void OnSecureEnd()
        {
            m_sfxAudio.clip = m_secureEndSound;

            m_sfxAudio.Play();

            if (!m_bonusGiven)
            {
                GiveBonus();

                StartCoroutine(PlaySecuredAnim());

                m_bonusGiven = true;

                // Each character in the friendly list at the moment of completion gets a secure
                // recorded.
                m_friendly.ForEach(friendly =>
                {
                    Game.Stats.RecordSecure(friendly);
                });

                Game.UI.BonusBanner.Queue(this);
            }
        }

        protected virtual void GiveBonus()
        {
            foreach (var door in m_doors)
            {
                door.SetLocked(false);
            }
        }

        /// <summary>
        /// Progress rises by twice the unscaled frame time, so the flash lasts about half a second
        /// even while the game is paused. Colors fade from triple brightness down to the friendly
        /// colors, and the text shrinks from double size while fading in.
        /// </summary>
        private IEnumerator PlaySecuredAnim()
        {
            // Animate flashing
            float progress = 0f;
            while (progress < 1)
            {
                Color boundaryColor = Color.Lerp(Game.AreaAssets.FriendlyColor * 3, Game.AreaAssets.FriendlyColor, progress);

                m_boundary.startColor = boundaryColor;
                m_boundary.endColor = boundaryColor;

                Color textColor = Color.Lerp(Game.AreaAssets.FriendlyTextColor * 3, Game.AreaAssets.FriendlyTextColor, progress);

                m_progressText.color = textColor;
                m_areaName.color = textColor;

                m_progressText.transform.localScale = Vector3.one * (2f - progress);
                m_progressText.alpha = progress;

                progress += Time.unscaledDeltaTime * 2;

                yield return new WaitForEndOfFrame();
            }

            // The loop's last drawn frame had progress below 1, so the end state is set explicitly
            // here.
            m_progressText.transform.localScale = Vector3.one;
            m_progressText.alpha = 1f;

            m_boundary.startColor = Game.AreaAssets.FriendlyColor;
            m_boundary.endColor = Game.AreaAssets.FriendlyColor;

            m_progressText.color = Game.AreaAssets.FriendlyTextColor;
            m_areaName.color = Game.AreaAssets.FriendlyTextColor;
        }

        /// <summary>
        /// When ownership is 0 the text is not rewritten, so it keeps whatever was last written to
        /// it. Once secured, the text uses the friendly color at full alpha in tactics mode and
        /// 0.35 otherwise.
        /// </summary>
        private void UpdateVisuals()
        {
            var isVisible = m_ownership > 0;

            if (isVisible)
            {
                m_progressText.text = m_ownership >= 1
                    ? string.Format(SECURED_STRING, GetBonusString())
                    : string.Format(SECURING_STRING, m_ownership);
            }

            if (IsSecured)
            {
                var color = Game.AreaAssets.FriendlyTextColor;
                color.a = Game.PlayerInput.IsInTacticsMode() ? 1f : 0.35f;

                m_progressText.color = color;
            }

            m_progressText.enabled = Game.PlayerInput.IsInTacticsMode() || isVisible;

            // Scrolls the tiled boundary texture by four times the ownership, so a full capture
            // moves it 4 units and 0.25 ownership moves it 1.
            m_boundary.material.mainTextureOffset = new Vector2(m_ownership * 4f, 0);
        }

        /// <summary>
        /// Empties the lists each physics step so that only characters reported again by
        /// OnTriggerStay count.
        /// </summary>
        private void FixedUpdate()
        {
            m_friendly.Clear();
            m_lawmen.Clear();
            m_hostile.Clear();
        }

        /// <summary>
        /// Runs as a coroutine, sorting the character only after resuming from WaitForFixedUpdate.
        /// Player-owned or friendly characters count whether armed or not. Hostiles without a
        /// weapon, and characters that are neither friendly nor hostile, are ignored.
        /// </summary>
        private IEnumerator OnTriggerStay (Collider other)
        {
            yield return new WaitForFixedUpdate();

            var character = other.GetComponent<Character>();

            if (character != null && !character.IsDead)
            {
                if (character.IsPlayerOwned() || character.IsFriendly)
                {
                    m_friendly.Add(character);
                }
                else if (character.IsHostileToPlayer())
                {
                    if (character.Weapon != null)
                    {
                        if (character.AIController != null && character.AIController.IsLaw())
                        {
                            m_lawmen.Add(character);
                        }
                        else
                        {
                            m_hostile.Add(character);
                        }
                    }
                }
            }
        }
    }
}
