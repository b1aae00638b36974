/*
 * An abstract component that drives one Character on the same GameObject. Awake possesses it,
 * Start starts a randomised timer that calls Think, and each frame runs the subclass's vision and
 * logic (skipped while paused), then UI, then FOV colour. Targeting works through the character's
 * own target, and the controller keeps a death handler on whichever target is current. Moving,
 * following, cover and two-sided interactions share the flags m_isInCover, m_claimedCover,
 * m_isFollowing and m_isInteracting. Most move orders first stop following, interrupt any
 * interaction and give up both the used and the claimed cover. OnDestroy undoes the possession,
 * cancels the timer and unregisters from the UI managers.
 */
using UnityEngine;
using System;

namespace Boomtown
{
    /// <summary>
    /// Subclasses supply UpdateUI, UpdateVision and UpdateLogic and may override Think, TargetDied
    /// and the hearing and fired-upon hooks; the rest is shared movement, cover, follow and
    /// interaction machinery.
    /// </summary>
    public abstract class CharacterController : MonoBehaviour
    {
        public bool IsPlayerController { get; protected set; }

        protected Character m_character;

        /// <summary>
        /// Id handed back by Game.Time.SetTimer in Start and passed to CancelTimer in Unpossess.
        /// </summary>
        private uint m_thinkTimerId;
        private float m_thinkInterval = 0.2f; // Seconds between consecutive calls to Think
        /// <summary>
        /// Applied once in Start, so each controller ends up with a fixed interval somewhere
        /// between 0.15 and 0.25 seconds.
        /// </summary>
        private float m_thinkIntervalVariation = 0.05f; // Seconds for the think timer variation
        protected bool m_selected;
        protected bool m_mouseOvered;
        protected Color m_fovColor;
        private bool m_overrideFovColor = false;
        private Color m_fovOverrideColor;
        /// <summary>
        /// Kept squared so ThinkFollow can compare against sqrMagnitude without a square root;
        /// SetFollowDistance squares its input to match.
        /// </summary>
        private float m_followSqrDistance = 25.0f; // Default 5 meters distance when following
        private Character m_followTarget;
        public event Action<Character, Vector3> OnHearShot;
        public event Action<Vector3> OnHearNoise;
        public event Action<Character> OnFiredUpon;
        protected bool m_forceFOVCone = false;
        /// <summary>
        /// Used by InsideFiringArc, which accepts targets whose horizontal direction lies within
        /// about 15 degrees either side of the vision direction.
        /// </summary>
        private const float DOT_15 = 0.966f; // cos(a)

        private bool m_isInCover = false;
        private CoverNode m_coverNode;
        /// <summary>
        /// m_claimedCover is the node reserved while travelling to it, and m_coverNode is the node
        /// actually in use after arriving; the two are set and released separately.
        /// </summary>
        private CoverNode m_claimedCover;

        private bool m_isFollowing = false;
        protected bool m_followBlindly;
        /// <summary>
        /// Set by FollowTarget and kept after StopFollowing; ReacquireIfLost restores it as the
        /// target when a follow move arrives.
        /// </summary>
        private Character m_reacquirableTarget;
        /// <summary>
        /// When set, ThinkFollow calls it on every tick the target is in range and visible, instead
        /// of stopping the character.
        /// </summary>
        private Action<Character> m_inFollowRangeCallback;

        protected bool m_isInteracting = false;
        /// <summary>
        /// Stays -1 until BeginInteraction stores the id from the InteractionManager; the partner's
        /// controller gets the same value.
        /// </summary>
        private int m_interactionId = -1;

        private bool m_isTalking = false;
        /// <summary>
        /// Read by OnGUI only while m_isTalking is true.
        /// </summary>
        private string m_speech;

        /// <summary>
        /// Called every frame from Update, even while the game is paused, as long as the character
        /// is alive.
        /// </summary>
        protected abstract void UpdateUI();

        /// <summary>
        /// Called every frame before UpdateLogic, but only when the game is neither paused nor the
        /// character dead.
        /// </summary>
        protected abstract void UpdateVision();

        protected abstract void UpdateLogic();

        /// <summary>
        /// Hooked to the current target's OnDeath by SetTarget; the base version does nothing.
        /// </summary>
        protected virtual void TargetDied()
        {

        }

        public virtual void HearShot(Character shooter, Vector3 position)
        {
            // An event with no subscribers is null, so raising it without this check would throw.
            if (OnHearShot != null)
                OnHearShot(shooter, position);
        }

        public virtual void HearNoise(Vector3 position)
        {
            if (OnHearNoise != null)
                OnHearNoise(position);
        }

        public virtual void FiredUpon(Character shooter)
        {
            if (OnFiredUpon != null)
                OnFiredUpon(shooter);
        }

        protected virtual void Awake()
        {
            // GetComponent returns null when no Character is attached, and Possess then logs an
            // error and leaves the controller without a character.
            Possess(GetComponent<Character>());
        }

        protected virtual void Start()
        {
            // Spreads the think ticks of controllers started together; for example, a random
            // offset of 0.03 gives an interval of 0.23 seconds.
            m_thinkInterval += UnityEngine.Random.Range(-m_thinkIntervalVariation, m_thinkIntervalVariation);
            // The returned id is the only handle for stopping this timer, which Unpossess cancels.
            m_thinkTimerId = Game.Time.SetTimer(m_thinkInterval, Think, null, true);

            Game.UI.CharacterWidgetManager.Register(this);
            Game.UI.POIManager.Register(this);
        }

        protected virtual void Update()
        {
            // IsDead is also true when no character is possessed, so after Unpossess or death
            // nothing below runs, not even UpdateUI.
            if (IsDead)
            {
                return;
            }
            
            if (!Game.Time.IsPaused())
            {
                UpdateVision();
                UpdateLogic();
            }

            UpdateUI();

            if (m_character != null)
            {
                // Priority runs lowest to highest: the side colour from SetPlayer, SetFriendly or
                // SetHostile, then an explicit override, then a perk FOV colour.
                Color overrideColor = m_overrideFovColor ? m_fovOverrideColor : m_fovColor;
                if (m_character.HasPerkFOV)
                {
                    overrideColor = m_character.PerkFOVColor;
                }
                m_character.SetFOVColor(overrideColor);
            }
        }

        public void SetPlayer()
        {
            // The player's own character keeps line of sight drawn, has no LOS hider and is always
            // visible; the FOV cone and lines are turned off.
            m_character.EnableLOS(true);
            m_character.EnableFOV(false);
            m_character.EnableFOVLines(false);
            m_character.EnableLOSHider(false);
            m_character.Visible = true;
            m_fovColor = SpriteRef.FriendlyFOVColor;
            // Color is a struct, so this alpha change touches only the local copy and not the
            // shared SpriteRef colour.
            m_fovColor.a = 0.125f;
            m_character.IsFriendly = true;
        }

        /// <summary>
        /// Identical to SetHostile except for the friendly colour and IsFriendly being true; LOS
        /// drawing stays off and the LOS hider is on.
        /// </summary>
        public void SetFriendly()
        {
            m_character.EnableLOS(false);
            m_character.EnableFOV(false);
            m_character.EnableFOVLines(false);
            m_character.EnableLOSHider(true);
            m_fovColor = SpriteRef.FriendlyFOVColor;
            m_fovColor.a = 0.125f;
            m_character.IsFriendly = true;
        }

        public void SetHostile()
        {
            m_character.EnableLOS(false);
            m_character.EnableFOV(false);
            m_character.EnableFOVLines(false);
            m_character.EnableLOSHider(true);
            m_fovColor = SpriteRef.HostileFOVColor;
            m_fovColor.a = 0.125f;
            m_character.IsFriendly = false;
        }

        /// <summary>
        /// Stays in force until ClearFOVColorOverride, though a perk FOV colour still wins in
        /// Update.
        /// </summary>
        public void SetFOVOverrideColor(Color color)
        {
            m_fovOverrideColor = color;
            m_overrideFovColor = true;
        }

        public void ClearFOVColorOverride()
        {
            // The stored override colour is kept; only the flag that makes Update use it is
            // cleared.
            m_overrideFovColor = false;
        }

        protected bool IsValidTarget(Character target)
        {
            // The null checks come first so the later calls never dereference a missing character
            // or target; the last test requires line of sight from this character.
            return m_character != null
                && target != null
                && m_character.IsHostileTo(target)
                && !target.IsApparentlyDead 
                && Game.CharacterVisibility.HasLOS(m_character, target);
        }

        protected bool HasValidTarget()
        {
            return IsValidTarget(m_character.GetTarget());
        }

        protected virtual void OnGUI()
        {
            // Projects a point two character heights above the transform; GUI coordinates start at
            // the top-left while screen coordinates start at the bottom-left, hence the flip of y.
            Vector2 pos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * Character.Height * 2.0f);
            pos.y = Camera.main.pixelHeight - pos.y;

            if (m_isTalking)
            {
                GUIStyle style = new GUIStyle(GUI.skin.box);
                style.fontSize = 24;
                style.alignment = TextAnchor.MiddleCenter;

                // Width is estimated at 12 pixels per character, so a 10-character line gives a
                // box 120 pixels wide and 36 high, centred on pos.x just above the point.
                float width = m_speech.Length * 12.0f;
                GUILayout.BeginArea(new Rect(pos.x - width * 0.5f, pos.y - 36.0f, width, 36.0f));

                GUILayout.Box(m_speech, style);

                GUILayout.EndArea();
            }
        }

        protected virtual void OnDestroy()
        {
            // Unpossess runs before unregistering, so the think timer is cancelled and the
            // character released even if unregistering fails.
            Unpossess();

            Game.UI.CharacterWidgetManager.Unregister(this);
            Game.UI.POIManager.Unregister(this);
        }

        /// <summary>
        /// The base handler acts only when no character is held, and then just drops the death
        /// subscription.
        /// </summary>
        protected virtual void OnDeath()
        {
            if (m_character == null)
            {
                UnsubscribeAll();
                return;
            }
        }

        /// <summary>
        /// Removes only this controller's handler for its own character's death; the target's death
        /// handler is removed by SetTarget or Unpossess.
        /// </summary>
        protected void UnsubscribeAll()
        {
            if (m_character == null)
            {
                return;
            }
            m_character.OnDeath -= OnDeath;
        }

        /// <summary>
        /// Takes over the character. Any other controller already on it is destroyed at once, so a
        /// character never keeps two controllers. Possessed is raised only when the owner actually
        /// changes; the death handler moves from the character held before to this one.
        /// </summary>
        public virtual void Possess(Character character)
        {
            if (character == null)
            {
                Debug.LogError(gameObject.name + " attempted to possess an invalid character");
                return;
            }

            // Detaches from the previously held character first, so its death no longer reaches
            // this controller; this also prevents a double subscription when the same character is
            // possessed again.
            UnsubscribeAll();
            m_character = character;

            if (character.Controller != this)
            {
                if (character.Controller != null)
                {
                    // The destroyed controller's OnDestroy runs Unpossess on this same character
                    // and clears its Controller, so the assignment below must come after this
                    // call.
                    DestroyImmediate(character.Controller);
                }
                character.Controller = this;
                character.Possessed();
            }

            // Added on every call; the UnsubscribeAll above keeps it to a single subscription per
            // held character.
            character.OnDeath += OnDeath;
        }

        public void Unpossess()
        {
            // Unsubscribe from the death only while we are still the recorded controller, from
            // the target's death in any case, then drop the reference. The think timer is
            // cancelled in every case.
            if (m_character != null)
            {
                if (m_character.Controller != null)
                {
                    m_character.Controller = null;
                    UnsubscribeAll();
                }
                if (GetTarget() != null)
                {
                    GetTarget().OnDeath -= TargetDied;
                }
                m_character = null;
            }
            // Runs even when no character was held, so calling Unpossess twice only cancels the
            // same timer id again.
            Game.Time.CancelTimer(m_thinkTimerId);
        }

        public void OnSelect(bool value)
        {
            m_selected = value;
        }

        public bool IsSelected
        {
            get { return m_selected; }
        }

        public void OnMouseHover(bool value)
        {
            m_mouseOvered = value;
        }

        public bool IsMouseOver
        {
            get { return m_mouseOvered; }
        }

        /// <summary>
        /// Counts "no character" as dead, which makes Update skip all work once the controller is
        /// unpossessed.
        /// </summary>
        public bool IsDead
        {
            get { return m_character == null || m_character.IsDead; }
        }

        public bool IsWeaponDrawnOrBeingDrawn
        {
            get { return m_character != null && (m_character.IsWeaponDrawn || m_character.IsWeaponBeingDrawn); }
        }

        public bool CanDraw
        {
            // Drawing needs an idle character whose weapon is neither drawn nor being drawn.
            get { return m_character != null && !m_character.IsBusy && !IsWeaponDrawnOrBeingDrawn; }
        }

        public bool CanHolster
        {
            // Holstering needs an idle character with the weapon fully drawn and not already being
            // holstered.
            get { return m_character != null && !m_character.IsBusy && m_character.IsWeaponDrawn && !m_character.IsWeaponBeingHolstered; }
        }

        public bool CanReload
        {
            get { return m_character != null &&  m_character.Weapon != null && !m_character.IsBusy && m_character.Weapon.CanReload(); }
        }

        public Character GetCharacter()
        {
            return m_character;
        }

        public Occupation GetOccupation()
        {
            if (m_character == null)
            {
                // Returns None rather than failing when nothing is possessed.
                return Occupation.None;
            }
            return m_character.m_occupation;
        }

        public Vector3 GetPosition()
        {
            return m_character.GetPosition();
        }

        public Vector3 GetCenter()
        {
            // Without a character this returns Vector3.zero; otherwise it offsets the position
            // along world forward by half the character height.
            return m_character == null ?
                Vector3.zero :
                m_character.GetPosition() + (Vector3.forward * Character.HalfHeight);
        }

        protected bool m_isMovingToLOS { get; private set; }

        // Called at regular intervals, override to have custom thought logic
        protected virtual void Think()
        {
            // Don't evaluate if interacting as default behavior
            if (m_isInteracting)
            {
                return;
            }

            // Following is the only thing the base class does on a think tick.
            ThinkFollow();
        }

        public bool HasPerkLabel { get; private set; }

        public string PerkLabel { get; private set; }

        public void SetPerkLabel(string label)
        {
            // The label text is kept after ClearPerkLabel; only HasPerkLabel tells readers whether
            // to show it.
            HasPerkLabel = true;
            PerkLabel = label;
        }

        public void ClearPerkLabel()
        {
            HasPerkLabel = false;
        }

        /// <summary>
        /// Fires at any non-null target without consulting ApprovesFire; checking the shot is up to
        /// the caller.
        /// </summary>
        public void ShootTarget()
        {
            if (GetTarget() != null)
            {
                m_character.DrawWeapon();
                m_character.StartFiring();
            }
        }

        public virtual bool ApprovesFire()
        {
            // Needs the target in the field of view, hostile, not apparently dead, in line of
            // sight, and inside the 15-degree firing arc.
            return CanSeeTarget() && HasValidTarget() && InsideFiringArc();
        }

        public Weapon GetWeapon()
        {
            return m_character.Weapon;
        }

        public bool CanSee(Character target)
        {
            // Uses the field-of-view test, which is separate from the line-of-sight test used by
            // IsValidTarget.
            return Game.CharacterVisibility.HasFOV(m_character, target);
        }

        public bool CanSeeTarget()
        {
            if (m_character == null || GetTarget() == null)
            {
                return false;
            }

            return CanSee(GetTarget());
        }

        public bool InsideFiringArc()
        {
            if (m_character == null || GetTarget() == null)
            {
                return false;
            }

            Vector3 visionToTarget = GetTarget().GetCenter() - m_character.GetVisionPosition();
            // Dropping the height difference makes only the horizontal angle count. With a target
            // 10 m ahead, 2 m to the side gives a dot of about 0.981 (inside) and 3 m gives about
            // 0.958 (outside).
            visionToTarget.y = 0.0F;

            float visionDot = Vector3.Dot(visionToTarget.normalized, m_character.GetVisionDirection());
            return visionDot > DOT_15;
        }

        public virtual void SetTarget(Character target)
        {
            // A blind character can neither pick nor clear a target here, so ClearTarget leaves
            // its target in place.
            if (m_character == null || m_character.IsBlind)
            {
                return;
            }

            Character currentTarget = GetTarget();
            // Returning early when the target is unchanged keeps TargetDied from being subscribed
            // twice to the same character.
            if (currentTarget == target)
            {
                return;
            }
            if (currentTarget != null)
            {
                // The death handler moves from the old target to the new one, so only the current
                // target's death calls TargetDied.
                currentTarget.OnDeath -= TargetDied;
            }

            if (target != null)
            {
                target.OnDeath += TargetDied;
            }
            m_character.SetTarget(target);
        }

        public Character GetTarget()
        {
            if (m_character == null)
            {
                return null;
            }

            return m_character.GetTarget();
        }

        public void ClearTarget()
        {
            if (m_character == null)
            {
                return;
            }

            // Firing, following and any interaction stop before the target is dropped, because
            // InterruptInteraction needs the target to notify its partner.
            StopTargetedActions();
            SetTarget(null);
        }

        protected void StopTargetedActions()
        {
            m_character.StopFiring();
            StopFollowing();
            InterruptInteraction();
        }

        public void GiveMoney(int amount)
        {
            if (m_character == null)
            {
                return;
            }

            // Both money calls do nothing when no character is held.
            m_character.GiveMoney(amount);
        }

        public void TakeMoney(int amount)
        {
            if (m_character == null)
            {
                return;
            }

            m_character.TakeMoney(amount);
        }

        public bool IsMoving
        {
            get { return m_character.IsMoving; }
        }

        public bool IsMovingToCover { get; private set; }

        public virtual void MoveTo(Vector3 worldPos, Action arrival = null, Action nearArrival = null, float stopDistance = 0.1f)
        {
            // Move orders are ignored mid-dive or while apparently dead.
            if (m_character.IsDiving || m_character.IsApparentlyDead)
            {
                return;
            }

            // Everything inside the callback runs only when TryPath invokes it: the move is then
            // issued and following, interaction and cover are all abandoned.
            m_character.TryPath(worldPos, false, () =>
                {
                    StopFollowing();
                    InterruptInteraction();
                    m_character.OnMove(arrival, nearArrival, stopDistance);
                    LeaveCover();
                    UnclaimCover();
                });
        }

        /// <summary>
        /// Returns false mid-dive, while apparently dead, or when the node reports being claimed
        /// for this character. Otherwise it returns true once a dive or path request is issued,
        /// before arrival.
        /// </summary>
        public virtual bool MoveToCover(CoverNode coverNode, Action callback = null)
        {
            if (m_character.IsDiving || m_character.IsApparentlyDead)
            {
                return false;
            }
            if (coverNode.IsClaimed(m_character))
            {
                return false;
            }
            // From window cover, a node on the same Cover is reached by diving through the window
            // instead of pathing, and is claimed immediately.
            if (WillDiveToCover(coverNode))
            {
                LeaveCover();
                UnclaimCover();
                m_character.DiveThroughWindow(coverNode, callback, true);
                ClaimCover(coverNode);
                return true;
            }

            IsMovingToCover = true;
            m_character.TryPath(coverNode.GetUsePosition(), true, () =>
                {
                    StopFollowing();
                    InterruptInteraction();
                    // On arrival within 0.05 m the node is occupied first and the caller's
                    // callback runs afterwards.
                    m_character.OnMove(() => 
                    {
                        TakeCover(coverNode);
                        if (callback != null)
                        {
                            callback();
                        }
                    }, 
                    null, 0.05f);

                    // The old cover is released and the new node claimed as soon as the path
                    // starts, so the node stays reserved during the walk.
                    LeaveCover();
                    UnclaimCover();
                    ClaimCover(coverNode);
                });
            return true;
        }

        /// <summary>
        /// Does nothing unless following a non-null target; it paths to the target's current
        /// position and, on arrival within 0.2 m, tries to reacquire it as the target.
        /// </summary>
        public void Follow()
        {
            if (!m_isFollowing || m_followTarget == null)
            {
                return;
            }

            m_character.TryPath(m_followTarget.GetPosition(), false, () =>
                {
                    m_character.OnMove(ReacquireIfLost, null, 0.2f);
                    LeaveCover();
                    UnclaimCover();
                });
        }

        public void StopMoving()
        {
            m_character.StopMoving();
            UnclaimCover();
        }

        public void ClearPath()
        {
            m_character.ClearPath();
        }

        /// <summary>
        /// From window cover with a distinct adjacent node, the character dives straight across.
        /// Otherwise it walks to the nearest quick-dive candidate and dives to that node's adjacent
        /// node.
        /// </summary>
        public void QuickDive()
        {
            if (m_character.IsDiving || m_character.IsApparentlyDead)
            {
                return;
            }
            if (IsInCover() && m_coverNode != null)
            {
                CoverNode adjacentNode = m_coverNode.GetAdjacentNode();
                if (adjacentNode != null && adjacentNode != m_coverNode && m_coverNode.GetCover().IsWindow)
                {
                    LeaveCover();
                    UnclaimCover();
                    Dive(adjacentNode);
                    return;
                }
            }

            System.Collections.Generic.List<CoverNode> coverCandidates = CoverDatabase.FindCoverForQuickDive(m_character);

            if (coverCandidates.Count > 0)
            {
                float minDistance = float.PositiveInfinity;
                CoverNode closestCover = null;
                // A single candidate is taken as is; with several, the one whose use position has
                // the smallest squared distance wins.
                if (coverCandidates.Count == 1)
                {
                    closestCover = coverCandidates[0];
                }
                else
                {
                    //find the candidate closest to the character
                    foreach (CoverNode candidate in coverCandidates)
                    {
                        //get the distance squared from character position to the 'diveto' position
                        Vector3 usePosition = candidate.GetUsePosition();
                        float distance = (usePosition - m_character.GetPosition()).sqrMagnitude;
                        //replace the smallest distance

                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            closestCover = candidate;
                        }
                    }
                }

                if (closestCover != null)
                {
                    // Cover is given up here even if the chosen node has no adjacent node and no
                    // dive follows.
                    UnclaimCover();
                    LeaveCover();
                    CoverNode otherNode = closestCover.GetAdjacentNode();
                    if (otherNode != null)
                    {
                        m_character.TryPath(closestCover.GetUsePosition(), true, () =>
                        {
                            StopFollowing();
                            InterruptInteraction();
                            m_character.OnMove(() => { Dive(otherNode); }, null, 0.2f);
                        });
                    }
                }
            }
        }

        private void Dive(CoverNode targetNode)
        {
            // After the dive, a node claimed in the meantime sends the character half a metre
            // roughly along its vision direction, turned by a random 0 to 15 degrees; otherwise it
            // occupies the node.
            m_character.DiveThroughWindow(targetNode, () =>
            {
                if (targetNode.IsClaimed(m_character))
                {
                    // Someone else claimed this node before we got here.
                    // Run away!
                    Quaternion randomRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 15, Vector3.up);
                    Vector3 toMove = m_character.GetPosition() + randomRotation * m_character.GetVisionDirection() * 0.5f;
                    toMove.y = 0;
                    MoveTo(toMove, null, null, 0.1f);
                    m_character.PlayTakeCoverFoley();
                }
                else
                {
                    TakeCover(targetNode);
                }
            }, false);
        }

        private void ClaimCover(CoverNode coverNode)
        {
            // Any earlier claim is released first, so a character holds at most one claimed node
            // through this path.
            UnclaimCover();
            IsMovingToCover = true;
            m_claimedCover = coverNode;
            coverNode.ClaimCover(m_character);
        }

        private void UnclaimCover()
        {
            // Releases the reservation and clears IsMovingToCover; m_claimedCover itself still
            // refers to the node afterwards.
            if (m_claimedCover != null)
            {
                m_claimedCover.UnclaimCover(m_character);
                IsMovingToCover = false;
            }
        }

        public void TakeCover(CoverNode coverNode)
        {
            // Arriving ends the "moving to cover" state; the node is used by this character and
            // the take-cover sound plays.
            m_isInCover = true;
            IsMovingToCover = false;
            m_coverNode = coverNode;
            coverNode.Use(m_character);
            m_character.PlayTakeCoverFoley();
        }

        public void LeaveCover()
        {
            // Does nothing when not in cover; otherwise it releases the node and forgets it.
            if (m_isInCover)
            {
                m_isInCover = false;
                m_coverNode.Release(m_character);
                m_coverNode = null;
            }
        }

        public bool IsInCover()
        {
            return m_isInCover;
        }

        public Cover GetCover()
        {
            // Valid only while in cover; m_coverNode is null otherwise.
            return m_coverNode.GetCover();
        }

        public System.Collections.Generic.List<CoverNode> GetCoverInRange()
        {
            return CoverDatabase.FindCoverInRange(m_character);
        }

        public bool HasSightTo(Vector3 targetPos)
        {
            if (m_character == null)
            {
                return false;
            }
            return Game.CharacterVisibility.HasSightTo(m_character, targetPos);
        }

        /// <summary>
        /// Works in the horizontal plane only. A node without a parent Cover scores 1, and a node
        /// farther away than any threat scores -1. An empty threat list yields 0.
        /// </summary>
        public float GetCoverScore(CoverNode node, System.Collections.Generic.List<Character> threats)
        {
            Vector3 ourPosition = GetPosition();
            ourPosition.y = 0;
            Vector3 usePosition = node.GetUsePosition();
            usePosition.y = 0;
            Vector3 toUsePosition = usePosition - ourPosition;
            Cover cover = node.GetCover();

            if (cover == null)
            {
                Debug.LogWarning("CoverNode " + node.name + " does not have a parent Cover object.");
                return 1.0F;
            }

            Vector3 coverPosition = cover.transform.position - usePosition;
            coverPosition.y = 0;
            coverPosition.Normalize();

            //score needs to slant towards the closest threat, but be just as valid throughout all the threats.
            float score = 0.0F;
            float oneOverAmountThreats = 1.0F / threats.Count;
            foreach (Character threat in threats)
            {
                Vector3 threatPosition = threat.GetPosition();
                threatPosition.y = 0;
                Vector3 toThreat = threatPosition - ourPosition;

                //if we are backed up too far, bail out on cover.
                if (toUsePosition.sqrMagnitude > toThreat.sqrMagnitude)
                {
                    return -1.0F;
                }

                Vector3 coverToThreat = threatPosition - usePosition;
                // Each threat adds its 1/n share of coverage times 0.01, times how squarely the
                // cover faces the threat, times the squared threat-to-node distance ratio. For
                // example, one threat 10 m away, a node 2 m away, coverage 80 and a dot of 1 give
                // 20.
                score += oneOverAmountThreats * cover.GetCoverage(m_character) * 0.01F * Vector3.Dot(coverPosition, coverToThreat.normalized) * toThreat.sqrMagnitude / toUsePosition.sqrMagnitude;
            }

            return score;
        }

        public bool WillDiveToCover(CoverNode coverNode)
        {
            if (!m_isInCover)
            {
                return false;
            }
            Cover c = m_coverNode.GetCover();

            // True only from window cover, and only when the target node belongs to that same
            // window Cover.
            return c.IsWindow && c == coverNode.GetCover();
        }

        public void FollowTarget(Character target, Action<Character> inRangeCallback = null, bool followBlindly = false)
        {
            if (m_character == null)
            {
                return;
            }

            // A null target clears m_followTarget but leaves m_isFollowing and the callback as
            // they were; ThinkFollow then does nothing because it requires a follow target.
            m_followTarget = target;
            m_followBlindly = followBlindly;
            if (target != null)
            {
                m_isFollowing = true;
                m_reacquirableTarget = target;
                m_inFollowRangeCallback = inRangeCallback;
            }
            else
            {
                Debug.LogWarning(m_character.m_name.First + "is following NULL");
            }
        }

        public void SetFollowDistance(float distance)
        {
            // For example, a distance of 3 stores 9 to match the squared comparison in
            // ThinkFollow.
            m_followSqrDistance = distance * distance;
        }

        private void ThinkFollow()
        {
            // Continue to move towards the target to follow if not close enough
            // else stop moving anyway
            if (m_isFollowing && m_followTarget != null)
            {
                // With a weapon out, the character stops at its weapon's ideal squared range
                // instead of the plain follow distance.
                float followDistance = IsWeaponDrawnOrBeingDrawn ? GetWeapon().GetIdealSqrRange() : m_followSqrDistance;

                // The range check applies only while the current target from GetTarget is in view,
                // and that target need not be the follow target.
                if (CanSeeTarget())
                {
                    if ((m_followTarget.GetPosition() - GetPosition()).sqrMagnitude < followDistance)
                    {
                        if (m_inFollowRangeCallback != null)
                        {
                            m_inFollowRangeCallback(m_followTarget);
                        }
                        else
                        {
                            m_character.StopMoving();
                        }
                        return;
                    }
                }
                // Out of range or out of view, the character re-paths toward the follow target on
                // every think tick, giving up cover each time.
                Follow();
                LeaveCover();
                UnclaimCover();
            }
        }

        public void StopFollowing()
        {
            // The follow and reacquire targets are kept, so a later FollowTarget call replaces
            // them.
            m_isFollowing = false;
            m_inFollowRangeCallback = null;
        }

        private void ReacquireIfLost()
        {
            // Only acts while still following, so a StopFollowing before arrival cancels the
            // retarget.
            if (m_reacquirableTarget == null || !m_isFollowing)
            {
                return;
            }

            if (!m_reacquirableTarget.IsApparentlyDead)
            {
                SetTarget(m_reacquirableTarget);
            }
        }

        public void Interact()
        {
            // Follows the current target with SyncInteraction as the in-range callback, so the
            // handshake starts once the target is close enough and visible.
            if (GetTarget() != null)
            {
                FollowTarget(GetTarget(), SyncInteraction);
                Game.Log(Game.DebugCategory.Interaction, this, "Moving towards interaction");
            }
        }

        private void SyncInteraction(Character target)
        {
            // Requires the target to have a controller; the receiver stops, targets this character
            // and marks itself as interacting before this side walks the last stretch.
            target.Controller.ReceiveInteraction(m_character);
            StopFollowing();
            MoveTo(target.GetPosition(), BeginInteraction, null, 0.1f);
            LeaveCover();
            UnclaimCover();
        }

        public void ReceiveInteraction(Character sender)
        {
            // The receiver's target becomes the sender, so its own InterruptInteraction can notify
            // the sender later.
            m_character.StopMoving();
            SetTarget(sender);
            m_isInteracting = true;
            Game.Log(Game.DebugCategory.Interaction, this, "Received interaction from " + sender.name);
        }

        public void BeginInteraction()
        {
            m_isInteracting = true;
            // Requires a current target with a controller; the manager call hands back the id that
            // InterruptInteraction later passes back.
            m_interactionId = Game.InteractionManager.InitiateInteraction(this, GetTarget().Controller);
            // The receiver holds the same id, so an interruption from its side ends it too.
            GetTarget().Controller.m_interactionId = m_interactionId;
            Game.Log(Game.DebugCategory.Interaction, this, "Begin interaction between" + name + " and " + GetTarget().name);
        }

        public void EndInteraction(Interaction interaction, CharacterController self)
        {
            // Only a call that passes an interaction and this same controller ends it; anything
            // else is logged and ignored.
            if (interaction == null || self != this)
            {
                Debug.LogError("End Interaction not invoked by the broker (InteractionManager)");
                return;
            }
            m_isInteracting = false;
            SetTarget(null);
            Game.Log(Game.DebugCategory.Interaction, this, "Interaction ended");
        }

        public void InterruptInteraction()
        {
            // Only acts while interacting with a target. The partner clears its own target, but
            // this side keeps its target.
            if (m_isInteracting && GetTarget() != null)
            {
                Game.InteractionManager.InterruptInteraction(m_interactionId);
                m_isInteracting = false;
                GetTarget().Controller.ReceiveInteractionCancellation(m_character);
                Game.Log(Game.DebugCategory.Interaction, this, "Cancel interaction between" + name + " and " + GetTarget().name);
            }
        }

        public void ReceiveInteractionCancellation(Character sender)
        {
            // Clears the flag even when no interaction was running, then drops the target unless
            // the character is blind.
            m_isInteracting = false;
            SetTarget(null);
            Game.Log(Game.DebugCategory.Interaction, this, "Received interaction cancellation from " + sender.name);
        }

        /// <summary>
        /// If Say is called again before the first call's time is up, the earlier coroutine still
        /// clears m_isTalking when its own wait ends.
        /// </summary>
        public Coroutine Say(string speech, float seconds)
        {
            return StartCoroutine(Speech(speech, seconds));
        }

        private System.Collections.IEnumerator Speech(string speech, float seconds)
        {
            m_isTalking = true;
            m_speech = speech;
            // WaitForSeconds uses scaled game time, so the speech box stays up longer when time is
            // slowed.
            yield return new WaitForSeconds(seconds);

            m_isTalking = false;
            yield return null;
        }
    }
}
