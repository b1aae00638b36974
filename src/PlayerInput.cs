/*
 * Turns mouse and key input into camera movement, squad selection, orders and cursor feedback for
 * the characters it controls. Characters become PlayerControllers in an index-keyed dictionary,
 * and every selection path (click, number key, avatar, box drag) ends in SelectController or
 * DeselectController on one shared list. Each frame Update sets the cursor from a raycast and
 * then, unless the game has ended, moves the camera, re-evaluates the drag box and turns a primed
 * perk's owner toward the mouse. LateUpdate snapshots the selection so that select sounds fire
 * only for newly added members. The button handlers mostly set flags (grabbing, viewing, drag
 * requested, primed perk) that Update and the cursor logic read on later frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using E = LOS.Extensions;

namespace Boomtown {
    /// <summary>
    /// Component on the camera rig; Awake expects a CameraController and a LOS.LOSMask on the same
    /// GameObject and registers itself as Game.PlayerInput.
    /// </summary>
    public class PlayerInput : InputHandler {
        /// <summary>
        /// One texture per cursor state. UpdateCursor picks one of them, and the grab, view, mark
        /// and unmark states use a centred hotspot.
        /// </summary>
        [Serializable]
        public struct CursorTextures {
            public Texture2D m_normal;
            public Texture2D m_add;
            public Texture2D m_remove;
            public Texture2D m_mark;
            public Texture2D m_unmark;
            public Texture2D m_forbidden;
            public Texture2D m_grab;
            public Texture2D m_view;
        }

        /// <summary>
        /// Rig whose Zoom value scales panning, drag-box padding and scroll zoom.
        /// </summary>
        private CameraController m_camera;
        public Camera Camera {
            get { return m_camera.Camera; }
        }

        /// <summary>
        /// Keyboard pan factor. OnInputMove multiplies by 0.01 and divides by Zoom, so the net step
        /// is 0.64 / Zoom per call.
        /// </summary>
        private const float m_cameraMoveSpeed = 64f;
        private const float m_cameraZoomSpeed = 2f;
        /// <summary>
        /// Scroll delta is doubled before it is added to Zoom.
        /// </summary>
        private const float m_cameraSpeedMultiplier = 2f;
        /// <summary>
        /// Lower zoom bound; SetCameraZoomMin can only raise it.
        /// </summary>
        private float m_cameraZoomMin = 1f;
        private float m_cameraZoomMax = 2f;

        /// <summary>
        /// Keys are the indices handed out by AddPlayer. ControllerDied removes entries without
        /// reusing their keys, so gaps can appear.
        /// </summary>
        private Dictionary<int, PlayerController> m_controllers = new Dictionary<int, PlayerController>();
        /// <summary>
        /// Only grows, so every controller added gets a new index: the first is 0, the next 1, and
        /// so on.
        /// </summary>
        private int m_nextIndex = 0;

        // Cursor
        [SerializeField]
        private CursorTextures m_cursor;

        // Drag selection
        [SerializeField]
        private DragSelection m_dragSelection;
        /// <summary>
        /// Set on each primary press to 0.25 s over a character or 0.1 s elsewhere, so a click on a
        /// character has longer before it turns into a box drag.
        /// </summary>
        private float m_minDragTime = 0f;
        /// <summary>
        /// A drag released sooner than this that left the selection empty brings the previous
        /// selection back.
        /// </summary>
        private float m_minEmptyDragTime = 0.15f;
        private const float m_minDragTimeOnEmpty = 0.1f;
        private const float m_minDragTimeOnCharacter = 0.25f;
        /// <summary>
        /// Time (unscaled) of the primary press that started the current drag.
        /// </summary>
        private float m_currentDragTime;
        /// <summary>
        /// True from a primary press without a primed perk until its release.
        /// </summary>
        private bool m_dragRequested;
        /// <summary>
        /// Selection at the moment the drag began. It is re-added every frame while Alt or Ctrl is
        /// held, so the box edits it instead of replacing it.
        /// </summary>
        private List<PlayerController> m_previousSelection = new List<PlayerController>();
        /// <summary>
        /// Compared with w² + h² of the drag rectangle, so the box must have a diagonal of at least
        /// 32 px. A 20×25 box gives 400 + 625 = 1025 and passes.
        /// </summary>
        private float m_minDragBoxSqrSize = 32f * 32f;
        /// <summary>
        /// Padding in screen pixels added on every side of the drag box, scaled by Zoom. At Zoom 2
        /// the box grows 40 px each way.
        /// </summary>
        private const float m_dragGenerosity = 20f;
        /// <summary>
        /// Copy of the selection from the end of the previous frame. PlaySelectSFX reads it and it
        /// stays null until the first LateUpdate.
        /// </summary>
        private List<PlayerController> m_selectedLastFrame;

        /// <summary>
        /// Kept so that a change of hovered collider can be detected and the hover state of the old
        /// character cleared.
        /// </summary>
        private Collider m_previousColliderUnderCursor;
        private Collider m_colliderUnderCursor;

        // Grabbing
        private bool m_isGrabbing;
        /// <summary>
        /// Camera position when the middle button was pressed. While grabbing, the camera is
        /// recomputed from it every frame instead of moving by deltas.
        /// </summary>
        private Vector3 m_grabCameraFocus;
        /// <summary>
        /// Screen mouse position at the grab press, paired with m_grabCameraFocus.
        /// </summary>
        private Vector2 m_grabMousePosition;

        // Viewing direction
        private bool m_isViewing;

        // Tactics mode event
        public event Action<bool> OnTactics;

        /// <summary>
        /// Hotspot coordinate used for the centred cursor textures, giving (16, 16).
        /// </summary>
        private const float CURSOR_SIZE = 16f;

        /// <summary>
        /// Ordered set of selected controllers. SelectController keeps it free of duplicates and
        /// dead members.
        /// </summary>
        private List<PlayerController> m_selectedGroup = new List<PlayerController>();
        public PlayerController SelectedController {
            // Null both when nothing is selected and when two or more are selected, so
            // single-target orders apply only to a lone selection.
            get { return m_selectedGroup.Count != 1 ? null : m_selectedGroup[0]; }
        }
        public bool HasSelected {
            get { return m_selectedGroup.Count > 0; }
        }

        private bool m_isInTacticsMode;
        private bool m_shouldShowAllFOV;

        // Edge scrolling
        private const float m_edgeScrollBuffer = 4f;
        /// <summary>
        /// Scale for raw mouse movement at the screen edge before it is queued as camera scroll.
        /// </summary>
        private const float m_edgeScrollSpeed = .125f;

        /// <summary>
        /// Scroll still to apply. UpdateCamera eases it out over several frames, and keyboard
        /// panning or grabbing discards it.
        /// </summary>
        private Vector3 m_desiredCameraScrollMovement;
        private float m_edgeScrollTimeStamp;

        // Marked targets
        private List<Character> m_markedTargets = new List<Character>();

        // Line of sight
        public LOS.LOSMask LOSMask { get; private set; }

        // Positioning
        private float m_moveGroupRadius = 0.5f;

        /// <summary>
        /// Set when a view-targeting perk takes its target on press, so that the matching release
        /// does not also select or mark.
        /// </summary>
        private bool m_selectingViewTarget;
        /// <summary>
        /// Set when a held secondary button cancels a primed perk. It stays set until release so
        /// that the same hold does not go on to issue a move.
        /// </summary>
        private bool m_secondaryInputBlocked;

        // Double selection
        private float m_doubleKeySelectTime = 0.25f;
        /// <summary>
        /// Unscaled time of the last number-key selection. A second press of the same key within
        /// 0.25 s focuses the camera instead.
        /// </summary>
        private float m_lastKeySelectTime;
        private float m_doubleClickSelectTime = 0.25f;
        /// <summary>
        /// Last click selection. A second click on the lone selected member within 0.25 s selects
        /// every member on screen.
        /// </summary>
        private float m_lastClickSelectTime;
        private float m_doubleAvatarSelectTime = 0.25f;
        /// <summary>
        /// Last avatar selection. A second click within 0.25 s selects all members.
        /// </summary>
        private float m_lastAvatarSelectTime;

        /// <summary>
        /// Perk waiting for a target. While set, primary clicks feed the perk instead of starting a
        /// drag, and the cursor and owner's facing follow it.
        /// </summary>
        private Perk m_primedPerk;

        // Input instrumentation
        private float m_moveSoundTimeout = 0.125f;
        private float m_viewSoundTimeout = 0.125f;
        private float m_selectSoundTimeout = 0.03f;

        /// <summary>
        /// Times before which the move, view and select sounds stay silent.
        /// </summary>
        private float m_moveSoundUnlock;
        private float m_viewSoundUnlock;
        private float m_selectSoundUnlock;

        /// <summary>
        /// Finds the camera rig and line-of-sight mask on this GameObject and publishes this
        /// instance through Game.PlayerInput.
        /// </summary>
        void Awake() {
            m_camera = GetComponent<CameraController>();
            Game.PlayerInput = this;
            LOSMask = GetComponent<LOS.LOSMask>();
        }

        private void Start() {
            // Keeps the OS cursor inside the game window, which edge scrolling depends on.
            Cursor.lockState = CursorLockMode.Confined;
        }

        /// <summary>
        /// Empties both selection lists but leaves the registered controllers and marked targets
        /// untouched.
        /// </summary>
        public void Init() {
            m_previousSelection.Clear();
            m_selectedGroup.Clear();
        }

        public void SetCameraZoomMin(float value) {
            // Keeps the larger of the current and requested minimum. With a minimum of 1, a call
            // with 0.5 leaves 1 and a call with 1.5 sets 1.5.
            m_cameraZoomMin = Math.Max(m_cameraZoomMin, value);
        }

        public Dictionary<int, PlayerController> GetControlled() {
            // Returns the live dictionary itself, so callers see later additions and deaths and
            // can change it.
            return m_controllers;
        }

        public IEnumerable<Character> GetPlayers() {
            // Lazy query, re-evaluated on each enumeration, yielding the characters of controllers
            // whose occupation is Outlaw.
            return m_controllers.Where(kvp => kvp.Value.GetOccupation() == Occupation.Outlaw).Select(kvp => kvp.Value.GetCharacter());
        }

        public void AddCharacter(Character target, bool possessed) {
            // Attaches a new PlayerController to the character's GameObject and gives it the next
            // index. The resets below drop any target, path and view the character had before it
            // was taken over.
            AddPlayer(target.gameObject.AddComponent<PlayerController>(), possessed);
            target.SetTarget(null);
            target.ClearPath();
            target.ClearView();
            // Unmarking also clears the target of every member that was aiming at this character.
            Unmark(target);
        }

        private void AddPlayer(PlayerController controller, bool possessed) {
            // Dictionary.Add throws on a duplicate key. That cannot happen here because
            // m_nextIndex is increased after each insertion.
            m_controllers.Add(m_nextIndex, controller);
            controller.Init(this, m_nextIndex, possessed);
            ++m_nextIndex;
        }

        /// <summary>
        /// Moves the camera over the transform on the ground plane, keeping the camera's own
        /// height.
        /// </summary>
        public void FocusCameraOnTransform(Transform _transform) {
            Vector3 v = _transform.position;
            v.y = m_camera.transform.position.y;
            m_camera.transform.position = v;
        }

        /// <summary>
        /// Centres the camera on the mean position of all registered controllers, including dead
        /// ones still in the dictionary, at the camera's current height.
        /// </summary>
        public void FocusCameraOnGang() {
            Vector3 avg = Vector3.zero;
            foreach (var controller in m_controllers.Values) {
                avg += controller.transform.position;
            }
            avg /= m_controllers.Count;
            avg.y = m_camera.transform.position.y;
            m_camera.transform.position = avg;
        }

        /// <summary>
        /// ToggleTactics flips the mode, so this enters tactics (pausing time) at start unless the
        /// mission module sets ManualStartTime. It relies on tactics mode being off beforehand.
        /// </summary>
        private void OnGameReady() {
            if (Game.Instance.MissionModule == null || !Game.Instance.MissionModule.ManualStartTime) {
                ToggleTactics();
            }
        }

        void Update() {
            // The cursor keeps updating after the game ends, while camera, drag and perk input
            // stop.
            UpdateCursor();

            if (Game.IsGameEnded) {
                return;
            }

            UpdateCamera();
            UpdateDrag();
            UpdatePerk();

            if (Debug.isDebugBuild) {
                Debug.DrawLine(transform.position, m_worldMousePosition, Color.red);
            }
        }

        void LateUpdate() {
            // Taken after all input for the frame, so PlaySelectSFX on the next frame can tell a
            // member that is newly added from one the drag box re-selected.
            m_selectedLastFrame = m_selectedGroup.ToList();
        }

        /// <summary>
        /// One bit per layer for the cursor raycast, so characters, terrain blockers and no-click
        /// areas are all hit.
        /// </summary>
        private int RaycastMask {
            get { return (1 << Game.ClickableLayer) | (1 << Game.ObstacleLayer) | (1 << Game.CoverLayer) | (1 << Game.WaterLayer) | 
                         (1 << Game.BridgeLayer) | (1 << Game.NoPathingLayer) | (1 << Game.NoClickingLayer); }
        }

        private void UpdateCursor() {
            // While paused the plain cursor is forced and no hover or hit state is updated.
            if (m_paused) {
                Cursor.SetCursor(m_cursor.m_normal, Vector2.zero, CursorMode.ForceSoftware);
            } else {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // The hit result is ignored; on a miss hit.collider stays null, which later reads
                // as nothing under the cursor.
                Physics.Raycast(ray, out hit, float.PositiveInfinity, RaycastMask);
                m_previousColliderUnderCursor = m_colliderUnderCursor;
                m_colliderUnderCursor = hit.collider;
                bool colliderChange = m_previousColliderUnderCursor != m_colliderUnderCursor;

                // Leaving a character's clickbox ends its hover highlight and removes any perk
                // label shown on it.
                if (colliderChange && m_previousColliderUnderCursor != null) {
                    CharacterClickbox c = m_previousColliderUnderCursor.GetComponent<CharacterClickbox>();
                    if (c != null && c.Character != null && c.Character.Controller != null) {
                        c.Character.Controller.OnMouseHover(false);
                        c.Character.Controller.ClearPerkLabel();
                    }
                }

                Texture2D cursorTex = m_cursor.m_normal;
                Vector2 hotSpot = Vector2.zero;
                Vector2 middle = new Vector2(CURSOR_SIZE, CURSOR_SIZE);

                // Branch order sets priority: grab, then view, then an active drag, then hovering
                // UI, then a view-targeting perk, then whatever is under the cursor.
                if (m_isGrabbing) {
                    cursorTex = m_cursor.m_grab;
                    hotSpot = middle;
                } else if (m_isViewing) {
                    cursorTex = m_cursor.m_view;
                    hotSpot = middle;
                } else if (IsDragging()) {
                    if (m_isAltHeld) {
                        cursorTex = m_cursor.m_remove;
                    } else if (m_isControlHeld) {
                        cursorTex = m_cursor.m_add;
                    } else {
                        cursorTex = m_cursor.m_normal;
                    }
                } else if (m_isMouseOverUI && !m_dragRequested) {
                    cursorTex = m_cursor.m_normal;
                } else if (m_primedPerk != null && m_primedPerk.TargetsView) {
                    cursorTex = m_cursor.m_mark;
                    hotSpot = middle;
                } else if (m_colliderUnderCursor != null) {
                    Character c = GetCharacterUnderCursor();
                    bool isTargetting = c != null;
                    // With a character-targeting perk primed, only characters among the perk's
                    // valid targets count as targets.
                    if (m_primedPerk != null && m_primedPerk.TargetsCharacter) {
                        isTargetting = m_primedPerk.FindTargets().Contains(c);
                    }

                    if (isTargetting) {
                        // Hover and perk label are sent once, on the frame the cursor enters the
                        // collider, not every frame.
                        if (colliderChange && c.Controller != null) {
                            c.Controller.OnMouseHover(true);
                            if (m_primedPerk != null && m_primedPerk.TargetsCharacter) {
                                c.Controller.SetPerkLabel(m_primedPerk.TargetLabel);
                                c.AIController.IsBeingBribed = true;
                            }
                        }

                        // Hostile characters show mark when unmarked, or unmark when already
                        // marked and Alt is held. Other combinations keep the normal cursor.
                        if (!c.IsFriendly) {
                            if (IsMarked(c)) {
                                if (m_isAltHeld) {
                                    cursorTex = m_cursor.m_unmark;
                                    hotSpot = middle;
                                }
                            } else if (!m_isAltHeld) {
                                cursorTex = m_cursor.m_mark;
                                hotSpot = middle;
                            }
                        } else if (c.IsPlayerOwned()) {
                            if (m_isAltHeld) {
                                cursorTex = m_cursor.m_remove;
                            } else if (m_isControlHeld) {
                                cursorTex = m_cursor.m_add;
                            } else {
                                cursorTex = m_cursor.m_normal;
                            }
                        }
                    } else if (HasSelected) {
                        // Only shown when a move order is possible. These are the same five layers
                        // that make Move ignore the click.
                        if (m_colliderUnderCursor.gameObject.layer == Game.ObstacleLayer || m_colliderUnderCursor.gameObject.layer == Game.CoverLayer
                            || m_colliderUnderCursor.gameObject.layer == Game.WaterLayer || m_colliderUnderCursor.gameObject.layer == Game.NoPathingLayer
                            || m_colliderUnderCursor.gameObject.layer == Game.NoClickingLayer) {
                            cursorTex = m_cursor.m_forbidden;
                        }
                    }
                }

                Cursor.SetCursor(cursorTex, hotSpot, CursorMode.ForceSoftware);
            }
        }

        /// <summary>
        /// Returns the character only for a clickbox that is marked selectable, so unselectable
        /// characters act as empty ground for clicks and cursor.
        /// </summary>
        private Character GetCharacterUnderCursor() {
            if (m_colliderUnderCursor != null) {
                CharacterClickbox c = m_colliderUnderCursor.GetComponent<CharacterClickbox>();
                if (c != null && c.Character != null && c.IsSelectable) {
                    return c.Character;
                }
            }
            return null;
        }

        private CoverNode GetCoverNodeUnderCursor() {
            if (m_colliderUnderCursor != null) {
                return m_colliderUnderCursor.GetComponent<CoverNode>();
            }
            return null;
        }

        private void UpdateCamera() {
            // Drag-the-map: the camera is offset by how far the mouse has moved in world space
            // since the press, so the point grabbed stays under the cursor. Any queued edge scroll
            // is dropped.
            if (m_isGrabbing) {
                m_desiredCameraScrollMovement = Vector3.zero;
                Vector2 mousePosition = Input.mousePosition;
                Vector3 mouseOffset = GetCameraWorldOffsetToScreenOffset(mousePosition) - GetCameraWorldOffsetToScreenOffset(m_grabMousePosition);
                transform.position = m_grabCameraFocus - mouseOffset;
            } else if (m_desiredCameraScrollMovement != Vector3.zero) {
                // Applies a share of the remaining scroll each frame. At 60 fps that is 8/60 ≈
                // 0.133, so 1.0 queued moves 0.133 and leaves 0.867. The share is capped at half
                // for frames of 1/16 s or longer.
                Vector3 scrollThisFrame = m_desiredCameraScrollMovement * Mathf.Min(0.5f, Time.unscaledDeltaTime * 8f);
                m_desiredCameraScrollMovement -= scrollThisFrame;
                transform.position += scrollThisFrame;
            }
        }

        /// <summary>
        /// Converts a screen position to a world offset from the camera, using the camera's z as
        /// depth so both calls in a grab are measured the same way.
        /// </summary>
        private Vector3 GetCameraWorldOffsetToScreenOffset(Vector3 mousePosition) {
            mousePosition.z = transform.position.z;
            return Camera.main.ScreenToWorldPoint(mousePosition) - transform.position;
        }

        private bool IsDragging() {
            // A press counts as a drag only once it has been held for m_minDragTime. Until then
            // the release is treated as a click.
            return m_dragRequested && Time.unscaledTime - m_currentDragTime >= m_minDragTime;
        }

        private void UpdateDrag() {
            if (m_dragRequested) {
                // The rectangle is rebuilt from the press point and the current mouse position,
                // and the selection is rebuilt from it every frame.
                Rect currentRect = m_dragSelection.UpdateDrag(m_screenMousePosition);
                if (currentRect.size.sqrMagnitude >= m_minDragBoxSqrSize) {
                    if (IsDragging()) {
                        // Starting from nothing each frame means members leave the selection as
                        // soon as the box no longer covers them.
                        DeselectAll();

                        if (m_isAltHeld || m_isControlHeld) {
                            SelectControllers(m_previousSelection);
                        }

                        // Padding lets a box that only grazes a member still catch it; the check
                        // uses each member's centre projected to screen.
                        currentRect.min -= Vector2.one * m_dragGenerosity * m_camera.Zoom;
                        currentRect.max += Vector2.one * m_dragGenerosity * m_camera.Zoom;
                        foreach (var c in m_controllers.Values) {
                            if (!c.IsDead) {
                                if (currentRect.Contains(m_camera.Camera.WorldToScreenPoint(c.GetCenter()))) {
                                    // TestSelectController with Alt held removes instead of adds,
                                    // so an Alt-drag subtracts the boxed members from the restored
                                    // previous selection.
                                    TestSelectController(c, false);
                                }
                            }
                        }

                        // The member directly under the cursor is also caught even if its centre
                        // lies outside the box.
                        if (m_colliderUnderCursor != null) {
                            CharacterClickbox c = m_colliderUnderCursor.GetComponent<CharacterClickbox>();
                            if (c != null && c.Character != null && c.Character.IsPlayerOwned()) {
                                TestSelectController(c.Character.Controller as PlayerController, false);
                            }
                        }
                    }
                }
            }
        }

        public bool IsMarked(Character target) {
            return m_markedTargets.Contains(target);
        }

        /// <summary>
        /// Alt-click removes the mark. Otherwise the target is added once, because Contains blocks
        /// duplicates. The sound plays in both cases.
        /// </summary>
        private void MarkTarget(Character target) {
            if (m_isAltHeld) {
                m_markedTargets.Remove(target);
            } else if (!m_markedTargets.Contains(target)) {
                m_markedTargets.Add(target);
            }

            Game.SFX.PlayTarget();
        }

        public void Unmark(Character target) {
            m_markedTargets.Remove(target);
            // Iterates over a copy of the values and skips null entries. Members whose current
            // target is the unmarked character lose that target.
            m_controllers.Values.ToList().ForEach(player => {
                Character c = (player != null) ? player.GetCharacter() : null;
                if (c != null && c.GetTarget() == target) {
                    player.ClearTarget();
                }
            });
        }

        public bool IsHoveringOverMarked() {
            Character c = GetCharacterUnderCursor();
            return c != null && IsMarked(c);
        }

        public bool IsInTacticsMode() {
            return m_isInTacticsMode;
        }

        /// <summary>
        /// Entering pauses game time. The HUD, flash-FOV cancel and stats are skipped during
        /// pre-game.
        /// </summary>
        public void ToggleTactics() {
            m_isInTacticsMode = !m_isInTacticsMode;
            if (m_isInTacticsMode) {
                Game.Time.Pause();
                if (!Game.IsPreGame) {
                    Game.UI.TacticalHUD.OnEnterTactics();
                    m_controllers.Values.ToList().ForEach(player => player.CancelFlashFOV());
                    Game.Stats.RecordTactics(true);
                }
            } else {
                // The first exit from tactics during pre-game starts the game instead of notifying
                // the HUD. Later exits only resume time and update the HUD and stats.
                Game.Time.Unpause();
                if (Game.IsPreGame) {
                    Game.Instance.BeginGame();
                    Game.IsPreGame = false;
                } else {
                    Game.UI.TacticalHUD.OnExitTactics();
                    Game.Stats.RecordTactics(false);
                }
            }
            // Subscribers receive the new state: true when entering, false when leaving.
            if (OnTactics != null) {
                OnTactics(m_isInTacticsMode);
            }
        }

        public bool ShouldShowAllFOV() {
            return m_shouldShowAllFOV;
        }

        public bool IsHostileToSelected(Character inquirer) {
            // False whenever nothing is selected, since Any over an empty list is false.
            return m_selectedGroup.Any(player => inquirer.IsHostileTo(player.GetCharacter()));
        }

        public bool IsInFOVOfSelected(Character inquirer) {
            return m_selectedGroup.Any(player => Game.CharacterVisibility.HasFOV(player.GetCharacter(), inquirer));
        }

        public override void OnInputBack(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Game.UI.PauseMenu.Enable();
            }
        }

        public override void OnInputMove(Vector2 direction) {
            if (IsDragging()) {
                return;
            }

            m_desiredCameraScrollMovement = Vector3.zero;
            // The two minus signs cancel, so the camera moves along XYtoXZ(direction) by 0.64 /
            // Zoom per call. At Zoom 2 that is 0.32.
            Vector3 movement = -Tile.XYtoXZ(direction) * m_cameraMoveSpeed;
            transform.position -= movement * 0.01f / m_camera.Zoom;
        }

        public override void OnInputMouseMove(Vector2 direction) {
            // Edge scrolling is ignored while grabbing or dragging so those gestures keep control
            // of the camera.
            if (!Game.Settings.m_edgeScrolling || m_isGrabbing || IsDragging()) {
                return;
            }

            Vector3 clampedPosition = m_camera.transform.position;
            Vector3 originalPosition = clampedPosition;
            Vector3 movement = Vector3.zero;

            // Scroll only when the cursor is within 4 px of an edge and the motion pushes outward;
            // moving back toward the centre adds nothing.
            if ((m_screenMousePosition.x <= m_edgeScrollBuffer && direction.x < 0f) ||
                (m_screenMousePosition.x >= Screen.width - m_edgeScrollBuffer && direction.x > 0f) ||
                (m_screenMousePosition.y <= m_edgeScrollBuffer && direction.y < 0) ||
                (m_screenMousePosition.y >= Screen.height - m_edgeScrollBuffer && direction.y > 0)) {
                movement.x = direction.x;
                movement.z = direction.y;
            }

            // Adds to the queue rather than replacing it, so repeated outward motion builds speed,
            // which UpdateCamera then eases out.
            m_desiredCameraScrollMovement += movement * m_edgeScrollSpeed;
            m_edgeScrollTimeStamp = Time.unscaledTime;
        }

        public override void OnInputScroll(float scroll) {
            if (IsDragging()) {
                return;
            }

            float deltaZoom = scroll * m_cameraSpeedMultiplier;
            // Example: Zoom 1.5 and scroll 0.5 give 1.5 + 1.0 = 2.5, clamped to the maximum 2.
            float testZoom = Mathf.Clamp(m_camera.Zoom + deltaZoom, m_cameraZoomMin, m_cameraZoomMax);
            float oldZoom = m_camera.Zoom;
            Vector3 oldPosition = transform.position;

            Vector3 targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (testZoom != m_camera.Zoom) {
                m_camera.Zoom = testZoom;
                // Keeps the world point under the mouse fixed. Going from zoom 1 to 2 with the
                // camera at 0 and the point at 10 gives 10 − 10 × 0.5 = 5.
                transform.position = targetPos - (targetPos - oldPosition) * (oldZoom / testZoom);
            }
        }

        public override void OnInputPrimary(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Character c = GetCharacterUnderCursor();
                // A primed perk takes over the primary button. A character perk only takes a valid
                // target and silently ignores other clicks.
                if (m_primedPerk != null) {
                    if (m_primedPerk.TargetsCharacter) {
                        if (m_primedPerk.FindTargets().Contains(c)) {
                            m_primedPerk.SetTarget(c);
                        }
                    } else if (m_primedPerk.TargetsView) {
                        m_primedPerk.SetTarget();
                        m_selectingViewTarget = true;
                    }
                } else {
                    // Starts a drag request. The selection is copied so that Alt or Ctrl boxes can
                    // build on it and a quick empty drag can restore it.
                    m_minDragTime = c != null ? m_minDragTimeOnCharacter : m_minDragTimeOnEmpty;
                    m_currentDragTime = Time.unscaledTime;
                    m_dragSelection.StartDrag(m_screenMousePosition);
                    m_dragRequested = true;
                    m_previousSelection = m_selectedGroup.ToList();
                }
            } else if (buttonEvent == InputManager.ButtonEvent.Release) {
                // Consumes the release that belongs to a view-perk press so it cannot also select
                // or mark.
                if (m_selectingViewTarget) {
                    m_selectingViewTarget = false;
                } else {
                    // A press held longer than m_minDragTime is handled as a drag even if the box
                    // stayed under the size threshold, so no click selection or mark happens.
                    if (!IsDragging()) {
                        Character target = GetCharacterUnderCursor();
                        if (target != null) {
                            if (target.IsPlayerOwned()) {
                                ClickSelectController(target.Controller as PlayerController);
                            } else if (!target.IsFriendly) {
                                MarkTarget(target);
                            }
                        }
                    }

                    if (m_dragRequested) {
                        m_dragSelection.EndDrag();
                        m_dragRequested = false;

                        // Select previous selection if this drag wasn't anything special
                        if (m_previousSelection.Count > 0 && m_selectedGroup.Count == 0 && Time.unscaledTime - m_currentDragTime < m_minEmptyDragTime) {
                            SelectControllers(m_previousSelection);
                        }
                    }
                }
            }
        }

        public override void OnInputSecondary(InputManager.ButtonEvent buttonEvent) {
            if (IsDragging()) {
                return;
            }

            // Orders are issued on Held events, so keeping the button down keeps re-sending the
            // move. Release only lifts the cancel block.
            if (buttonEvent == InputManager.ButtonEvent.Held) {
                if (m_secondaryInputBlocked) {
                    return;
                }

                // The first hold with a perk primed cancels it and blocks the rest of that hold
                // from moving the squad.
                if (m_primedPerk != null) {
                    m_primedPerk.Cancel();
                    m_primedPerk = null;
                    m_secondaryInputBlocked = true;
                    Game.SFX.PlayCancel();
                } else if (SelectedController != null) {
                    // Cover nodes are used only for a lone selection; groups always get a
                    // formation move via Move.
                    CoverNode cover = GetCoverNodeUnderCursor();
                    if (cover != null) {
                        SelectedController.MoveToCover(cover);
                        if (buttonEvent == InputManager.ButtonEvent.Press) {
                            Game.SFX.PlayClick();
                        }
                    } else {
                        Move();
                    }
                } else {
                    Move();
                }
            } else if (buttonEvent == InputManager.ButtonEvent.Release) {
                m_secondaryInputBlocked = false;
            }
        }

        public override void OnInputTertiary(InputManager.ButtonEvent buttonEvent) {
            if (IsDragging()) {
                return;
            }

            // Grabbing is on only during Held events and turns off on release. The press records
            // where the grab started.
            m_isGrabbing = buttonEvent == InputManager.ButtonEvent.Held;
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                m_grabCameraFocus = transform.position;
                m_grabMousePosition = Input.mousePosition;
            }
        }

        public override void OnInputConfirm(InputManager.ButtonEvent buttonEvent) {
            // The selected member walks up to the character under the cursor and talks to it.
            Character c = GetCharacterUnderCursor();
            if (SelectedController != null && c != null && !c.IsPlayerOwned()) {
                SelectedController.SetTarget(c);
                SelectedController.Interact();
            }
        }

        public override void OnInputFreeze(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                ToggleTactics();
            }
        }

        public override void OnInputLook(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                // Press turns the selected members to face the mouse point; Held keeps updating
                // that point until release.
                m_isViewing = true;
                m_selectedGroup.ForEach(player => player.SetViewOverride(m_worldMousePosition, true));
                if (m_selectedGroup.Count > 0) {
                    PlayViewSFX();
                }
            } else if (buttonEvent == InputManager.ButtonEvent.Held) {
                if (m_isViewing) {
                    m_selectedGroup.ForEach(player => player.SetViewOverride(m_worldMousePosition, true));
                }
            } else if (buttonEvent == InputManager.ButtonEvent.Release) {
                if (m_isViewing) {
                    m_isViewing = false;
                }
            }
        }

        public override void OnInputDraw(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Draw();
            }
        }

        public override void OnInputHolster(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Holster();
            }
        }

        public override void OnInputReload(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Reload();
            }
        }

        public override void OnInputStop(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Stop();
            }
        }

        public override void OnInputShowFOV(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                m_shouldShowAllFOV = !m_shouldShowAllFOV;
            }
        }

        public override void OnInputOne(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                KeySelectController(0);
            }
        }

        public override void OnInputTwo(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                KeySelectController(1);
            }
        }

        public override void OnInputThree(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                KeySelectController(2);
            }
        }

        public override void OnInputFour(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                KeySelectController(3);
            }
        }

        public override void OnInputFive(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                KeySelectController(4);
            }
        }

        public override void OnInputZero(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                DeselectAll();
            }
        }

        public override void OnInputDive(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Dive();
            }
        }

        public override void OnInputHelp(InputManager.ButtonEvent buttonEvent) {
            if (buttonEvent == InputManager.ButtonEvent.Press) {
                Game.UI.HelpScreen.Enable();
            }
        }

        private void Move() {
            // Clicks on obstacle, cover, water, no-pathing or no-click colliders give no order,
            // matching the forbidden cursor.
            bool isClickingOnTerrain = m_colliderUnderCursor != null && (m_colliderUnderCursor.gameObject.layer == Game.ObstacleLayer
                || m_colliderUnderCursor.gameObject.layer == Game.CoverLayer || m_colliderUnderCursor.gameObject.layer == Game.WaterLayer
                || m_colliderUnderCursor.gameObject.layer == Game.NoPathingLayer || m_colliderUnderCursor.gameObject.layer == Game.NoClickingLayer);
            if (!isClickingOnTerrain) {
                // With nothing selected, no move is issued and no sound plays.
                if (m_selectedGroup.Count == 1) {
                    m_selectedGroup[0].MoveTo(m_worldMousePosition);
                    PlayMoveSFX();
                } else if (m_selectedGroup.Count > 1) {
                    MoveGroup();
                    PlayMoveSFX();
                }
            }
        }

        /// <summary>
        /// Spreads the selection on a ring of radius m_moveGroupRadius around the clicked point,
        /// evenly spaced and ordered by angle.
        /// </summary>
        private void MoveGroup() {
            int coverLayerMask = (1 << Game.ObstacleLayer) | Game.CoverLayer;
            // Shared centre of the formation: the world point under the mouse.
            Vector3 targetBase = m_worldMousePosition;

            Vector3 averagePosition = Vector3.zero;
            foreach (var player in m_selectedGroup) {
                averagePosition += player.GetPosition();
            }
            // Centroid of the group; each member's placement depends on which side of it the
            // member stands.
            averagePosition /= m_selectedGroup.Count;

            float firstAngle = float.PositiveInfinity;
            // Members are sorted by their own angle from the centroid. After the sort, firstAngle
            // holds the smallest angle from the centroid to any member.
            List<PlayerController> orderedGroup = m_selectedGroup.OrderBy(player => {
				// Vector from the member to the centroid. Placing at targetBase minus the ring
				// offset then puts the member on the same side of the target as it stood of the
				// centroid.
				Vector3 diff = averagePosition - player.GetPosition();
				// A member sitting on the centroid gets a fixed direction, angle π/2, instead of
				// the undefined angle of a zero vector.
				if (diff.sqrMagnitude <= 0.0001f) {
					diff = Vector3.forward;
				}

                float angle = Mathf.Atan2(diff.z, diff.x);
                if (firstAngle > angle) {
                    firstAngle = angle;
                }
                return angle;
            }).ToList();

            // Example: one member west of the centroid (angle 0) and one east (angle π). The first
            // goes to target − (0.5, 0, 0), west; the second, at π, goes to target + (0.5, 0, 0),
            // east.
            for (int i = 0; i < orderedGroup.Count; ++i) {
                Vector3 testOffset = Vector3.zero;
                testOffset.x = Mathf.Cos(firstAngle);
                testOffset.z = Mathf.Sin(firstAngle);
                testOffset *= m_moveGroupRadius;
                orderedGroup[i].MoveTo(targetBase - testOffset);
                // Steps are 2π / count from the smallest angle, so only the first member keeps its
                // exact angle and the rest are spaced evenly after it.
                firstAngle += Mathf.PI * 2f / orderedGroup.Count;
            }
        }

        public void Draw() {
            m_selectedGroup.ForEach(player => player.DrawWeapon());
        }

        public void Holster() {
            m_selectedGroup.ForEach(player => player.HolsterWeapon());
        }

        public void Reload() {
            m_selectedGroup.ForEach(player => player.ReloadWeapon());
        }

        public void Stop() {
            m_selectedGroup.ForEach(player => { player.StopMoving(); player.ClearDestinationMarker(); });
        }

        public void Dive() {
            m_selectedGroup.ForEach(player => player.QuickDive());
        }

        public bool CanDraw {
            get {
                // Each of these capability flags is true when at least one selected member can
                // act, and false with an empty selection.
                return (m_selectedGroup.Count == 0) ? false : m_selectedGroup.Any(player => player.CanDraw);
            }
        }

        public bool CanHolster {
            get {
                return (m_selectedGroup.Count == 0) ? false : m_selectedGroup.Any(player => player.CanHolster);
            }
        }

        public bool CanReload {
            get {
                return (m_selectedGroup.Count == 0) ? false : m_selectedGroup.Any(player => player.CanReload);
            }
        }

        public bool CanStop {
            get {
                return (m_selectedGroup.Count == 0) ? false : m_selectedGroup.Any(player => player.IsMoving);
            }
        }

        public void KeySelectController(int index) {
            // Number keys map to dictionary indices. Pressing the same key again within 0.25 s
            // while that member is the sole selection moves the camera to it.
            if (SelectedController != null && SelectedController.GetIndex() == index && Time.unscaledTime - m_lastKeySelectTime < m_doubleKeySelectTime) {
                FocusCameraOnTransform(SelectedController.transform);
            } else {
                PlayerController c;
                // A missing index, such as a dead member's, does nothing and leaves the
                // double-press timer unchanged.
                if (m_controllers.TryGetValue(index, out c)) {
                    // With deselectPrevious set, the previous selection is replaced unless Ctrl is
                    // held, and Alt removes this member instead.
                    TestSelectController(c, true);
                    m_lastKeySelectTime = Time.unscaledTime;
                }
            }
        }

        public void ClickSelectController(PlayerController controller) {
            // A second click within 0.25 s on the member that is already the sole selection widens
            // the selection to every live member in view.
            if (SelectedController == controller && Time.unscaledTime - m_lastClickSelectTime < m_doubleClickSelectTime) {
                SelectAllOnScreen();
            } else {
                TestSelectController(controller, true);
                m_lastClickSelectTime = Time.unscaledTime;
            }
            // The click sound plays for both single and double clicks.
            Game.SFX.PlayClick();
        }

        public void AvatarSelectController(PlayerController controller) {
            // A double click on a portrait selects all members, including those off screen;
            // SelectController skips the dead ones.
            if (SelectedController == controller && Time.unscaledTime - m_lastAvatarSelectTime < m_doubleAvatarSelectTime) {
                SelectAll();
            } else {
                TestSelectController(controller, true);
                m_lastAvatarSelectTime = Time.unscaledTime;
            }
        }

        public void SelectAllOnScreen() {
            DeselectAll();
            m_controllers.Where(kvp => {
                PlayerController player = kvp.Value;
                if (player.IsDead) {
                    return false;
                }

                Vector3 viewportPoint = m_camera.Camera.WorldToViewportPoint(player.GetPosition());
                // Viewport coordinates run from 0 to 1 across the camera view, so this keeps
                // members whose position falls inside the screen rectangle.
                if (viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f) {
                    return true;
                }

                return false;
            }).Select(kvp => kvp.Value).ToList().ForEach(player => SelectController(player));
        }

        public void SelectAll() {
            DeselectAll();
            foreach (var c in m_controllers.Values) {
                SelectController(c);
            }
        }

        private void SelectControllers(List<PlayerController> selection) {
            foreach (var c in selection) {
                SelectController(c);
            }
        }

        public void TestSelectController(PlayerController controller, bool deselectPrevious = false) {
            // Alt turns any selection attempt into a deselection. Select sounds are kept for box
            // drags, which pass false; clicks and keys play their own sounds or none.
            if (m_isAltHeld) {
                DeselectController(controller);
            } else {
                SelectController(controller, deselectPrevious);
                if (!deselectPrevious) {
                    PlaySelectSFX(controller);
                }
            }
        }

        /// <summary>
        /// Returns true only when the member was added. Dead members, the current lone selection
        /// and members already in the group return false with no change.
        /// </summary>
        public bool SelectController(PlayerController controller, bool deselectPrevious = false) {
            if (controller.IsDead) {
                return false;
            }

            // A controller that is already the only one selected is not added again.
            if (SelectedController == controller) {
                return false;
            }

            // Ctrl keeps the existing group so single picks add to it.
            if (deselectPrevious && !m_isControlHeld) {
                DeselectAll();
            }

            // Nor is one already in the group that is kept (Ctrl, or a box over the selection).
            if (m_selectedGroup.Contains(controller)) {
                return false;
            }

            m_selectedGroup.Add(controller);
            controller.OnSelect(true);
            // Selected members show their field of view in the friendly colour at 37.5 % opacity.
            Color selectedColor = SpriteRef.FriendlyFOVColor;
            selectedColor.a = 0.375f;
            controller.SetFOVOverrideColor(selectedColor);
            return true;
        }

        public void DeselectAll() {
            if (m_selectedGroup.Count > 0) {
                // Iterates over a copy because DeselectController removes from m_selectedGroup,
                // and a List cannot be changed during its own ForEach.
                m_selectedGroup.ToList().ForEach(player => DeselectController(player));
            }
        }

        public void DeselectController(PlayerController controller) {
            // Resets the member's FOV colour and selection state even if it was not in the group;
            // List.Remove simply returns false then.
            controller.ClearFOVColorOverride();
            controller.OnSelect(false);
            m_selectedGroup.Remove(controller);
        }

        public void ControllerDied(PlayerController corpse) {
            DeselectController(corpse);
            // The index is not reused, so its number key stays empty afterwards.
            m_controllers.Remove(corpse.GetIndex());
        }

        public bool WasLastPlayerDeath(Character character) {
            if (!character.IsPlayerOwned()) return false;
            // True only for a player-owned character when every remaining controller is dead,
            // including when none remain.
            return m_controllers.Values.All(player => player.IsDead);
        }

        public void ClearPrimedPerk() {
            m_primedPerk = null;
        }

        /// <summary>
        /// Both priming methods store the perk the same way; the perk's own TargetsCharacter or
        /// TargetsView decides how clicks and the cursor treat it.
        /// </summary>
        public void SelectCharacterForPerk(Perk perk) {
            m_primedPerk = perk;
        }

        public void SelectViewForPerk(Perk perk) {
            m_primedPerk = perk;
        }

        private void UpdatePerk() {
            if (m_primedPerk == null || m_primedPerk.m_owner == null || m_primedPerk.m_owner.PlayerController == null) {
                return;
            }

            // While a perk is primed, its owner keeps turning toward the mouse each frame. The
            // second argument differs from the Look input's true.
            m_primedPerk.m_owner.PlayerController.SetViewOverride(m_worldMousePosition, false);
        }

        private void PlayMoveSFX() {
            // Each call pushes the unlock time forward, so a held move button plays the sound once
            // and again only after a 0.125 s pause in calls.
            if (Time.unscaledTime > m_moveSoundUnlock) {
                Game.SFX.PlayMove();
            }
            m_moveSoundUnlock = Time.unscaledTime + m_moveSoundTimeout;
        }

        private void PlayViewSFX() {
            // Same pattern as the move sound: repeated calls keep it silent until a pause of 0.125
            // s.
            if (Time.unscaledTime > m_viewSoundUnlock) {
                Game.SFX.PlayView();
            }
            m_viewSoundUnlock = Time.unscaledTime + m_viewSoundTimeout;
        }

        private void PlaySelectSFX(PlayerController selected) {
            // The select sound uses unscaled time, so it still plays while tactics mode freezes the
            // game's clock, and is rate-limited to once per 0.03 s.
            if (Time.unscaledTime > m_selectSoundUnlock && !m_selectedLastFrame.Contains(selected)) {
                m_selectSoundUnlock = Time.unscaledTime + m_selectSoundTimeout;
                Game.SFX.PlaySelect();
            }
        }
    }
}
