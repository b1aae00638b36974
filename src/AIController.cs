/*
 * Drives a non-player character's behaviour from perception, motivations and plans. UpdateLogic
 * runs the Threat, advances the current plan, updates every motivation and then runs combat
 * targeting. Think picks a plan from the first triggered motivation and swaps it in only when its
 * priority is higher; otherwise it falls back to a patrol or follow-path plan. UpdateVision picks
 * one place to look, in this order: the target, heard shots, a noise, a timed scan sweep. A target
 * must build up acquisition over time, faster when close, before ApprovesFire allows shooting.
 * Start must run before the update methods, because it creates the Threat they all use.
 */
using System;
using System.Collections.Generic;
using LOS;
using UnityEngine;

namespace Boomtown
{
    public class AIController : CharacterController
    {
        /// <summary>
        /// Sorted by Motivation.Type, so FindHighestDesire checks motivations in key order and the
        /// first triggered one wins. Adding the same type twice makes Add throw.
        /// </summary>
        protected SortedDictionary<Motivation.Type, Motivation> m_motivations = new SortedDictionary<Motivation.Type, Motivation>();
        /// <summary>
        /// Static, so every controller shares these two PlanData instances, which FindRegimenPlan
        /// returns as regimen plans.
        /// </summary>
        public static PlanData Patrol = new PlanData("Patrol", Motivation.Type.None, 0, new[] { "patrol" }, null);
        public static PlanData Follow_Path = new PlanData("Follow Path", Motivation.Type.None, 0, new[] { "follow path" }, null);
        /// <summary>
        /// Null means idle. Think sets it; UpdateLogic clears it when the plan succeeds or fails,
        /// and ClearPlan clears it from outside.
        /// </summary>
        protected Plan m_currentPlan = null;

        protected List<Vector3> m_patrolStops = new List<Vector3>();
        /// <summary>
        /// The queue is consumed front to back by AdvancePath; once it is empty, FindRegimenPlan
        /// stops offering Follow_Path.
        /// </summary>
        protected Queue<Vector3> m_followPath = new Queue<Vector3>();

        protected Vector3 m_escapePoint;
        /// <summary>
        /// Needed because the escape point is a value type, so Vector3.zero cannot mean "unset".
        /// </summary>
        protected bool m_hasEscapePoint;

        public Plan CurrentPlan { get { return m_currentPlan; } }

        public event Action<Character, ThreatLevel> OnThreatDetected;

        /// <summary>
        /// Grows from 0 while the target is in sight and resets to 0 on each target change; firing
        /// needs a value above 1.
        /// </summary>
        private float m_targetAcquisition;

        public bool PatrolsLinearly { get; private set; }
        public Threat Threat { get; private set; }

        /// <summary>
        /// Maps a plan name to the game time of its latest failure; a later failure overwrites the
        /// earlier time.
        /// </summary>
        private Dictionary<string, float> m_failedPlanHistory = new Dictionary<string, float>();

        public bool GoingToCover { get; set; }

        public bool Fleeing { get; set; }

        public bool Surrendered { get; set; }

        /// <summary>
        /// When true, AI won't react to any calls, even personal.
        /// </summary>
        public bool Stubborn { get; set; }

        public virtual bool SurrendersFirst { get { return false; } }

        public bool DoesntSit { get; private set; }

        public bool Aggressive { get; private set; }

        public bool Investigates { get; private set; }

        public event Action OnStartedShooting;
        public event Action OnBribed;

        public bool IsBribed
        {
            get { return m_bribed; }
        }

        public bool IsBeingBribed { get; set; }

        /// <summary>
        /// Disables the threat and turns friendly before setting the flag and raising OnBribed, so
        /// handlers already see the changed state.
        /// </summary>
        public void Bribe()
        {
            Threat.Disable();
            SetFriendly();
            m_character.PlayVoice(Voice.Type.Bribed);
            m_bribed = true;
            if (OnBribed != null) OnBribed();
        }

        /// <summary>
        /// Stubborn makes Think return early whenever the Threat reports no threat. If no escape
        /// point was set, the character flees from the last calculated shot position instead.
        /// </summary>
        public void ForceFlee()
        {
            Stubborn = true;
            SetTarget(null);
            Vector3 escape;
            if (GetEscapePoint(out escape))
            {
                MoveTo(escape, null, null, 0.1f);
                m_character.OnRun(null, 0.1f);
            }
            else
            {
                m_character.Flee(Threat.GetCalculatedShotPosition());
            }
            Threat.Disable();
            Fleeing = true;
        }

        /// <summary>
        /// The Threat must exist before LoadDifficulty, which calls SetRecognitionSeconds on it.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Threat = new Threat();
            Threat.Init(this);
            LoadDifficulty();
            CombatDetector.Register(this);
        }

        /// <summary>
        /// Overrides the field defaults for acquisition speed with the current difficulty's values.
        /// </summary>
        void LoadDifficulty()
        {
            m_acquireSpeedAtMinDistance = Game.Difficulty.m_acquireSpeedAtMinDistance;
            m_acquireSpeedAtMaxDistance = Game.Difficulty.m_acquireSpeedAtMaxDistance;
            Threat.SetRecognitionSeconds(Game.Difficulty.m_recognitionTime);
        }

        /// <summary>
        /// With show-all on, every visible character shows its field of view; otherwise only the
        /// one under the mouse does.
        /// </summary>
        protected override void UpdateUI()
        {
            if (m_character == null) return;

            if (Game.PlayerInput.ShouldShowAllFOV())
            {
                m_character.EnableFOV(m_character.Visible);
            }
            else
            {
                m_character.EnableFOV(m_mouseOvered && m_character.Visible);
            }
        }

        protected override void OnDeath()
        {
            base.OnDeath();
            CombatDetector.Unregister(this);
        }

        public virtual bool IsHostileToPlayer()
        {
            return false;
        }

        public virtual bool IsLaw() { return false; }

        #region Setup

        public bool HasMotivation(Motivation.Type motivation)
        {
            return m_motivations.ContainsKey(motivation);
        }

        public bool TryGetMotivation(Motivation.Type key, out Motivation value)
        {
            return m_motivations.TryGetValue(key, out value);
        }

        public void SetDoesntSit(bool value)
        {
            DoesntSit = value;
        }

        public void SetAggressive(bool value)
        {
            Aggressive = value;
        }

        public void SetInvestigates(bool value)
        {
            Investigates = value;
        }

        public List<Vector3> GetPatrolStops()
        {
            return m_patrolStops;
        }

        public void AddPatrolStop(Vector3 stop)
        {
            m_patrolStops.Add(stop);
        }

        public void AddFollowPathNode(Vector3 pathNode)
        {
            m_followPath.Enqueue(pathNode);
        }

        public bool HasFollowPath()
        {
            return m_followPath.Count > 0;
        }

        public Vector3 GetCurrentFollowPathNode()
        {
            return m_followPath.Peek();
        }

        public Vector3 AdvancePath()
        {
            return m_followPath.Dequeue();
        }

        public bool GetEscapePoint(out Vector3 point)
        {
            if (m_hasEscapePoint)
            {
                point = m_escapePoint;
                return true;
            }

            point = Vector3.zero;
            return false;
        }

        public void SetEscapePoint(Vector3 point)
        {
            m_escapePoint = point;
            m_hasEscapePoint = true;
        }

        public void SetLinearPatrol(bool value)
        {
            PatrolsLinearly = value;
        }

        /// <summary>
        /// A type that is already present makes Dictionary.Add throw, so call this once per type.
        /// </summary>
        public void AddMotivation(Motivation.Type type)
        {
            Motivation newMotivation = null;
            switch (type)
            {
                case Motivation.Type.Survival:
                    newMotivation = new Motivation_Survival(this);
                    break;
                case Motivation.Type.Justice:
                    newMotivation = new Motivation_Justice(this);
                    break;
                case Motivation.Type.Infamy:
                    newMotivation = new Motivation_Infamy(this);
                    break;
                case Motivation.Type.Defensive:
                    newMotivation = new Motivation_Defensive(this);
                    break;
            }
            m_motivations.Add(type, newMotivation);
        }

        #endregion

        #region Executing

        /// <summary>
        /// Running the plan before the motivations means a finished plan is cleared here and Think
        /// can replace it on its next pass. Results other than success or failure leave the plan
        /// running.
        /// </summary>
        protected override void UpdateLogic()
        {
            Threat.Update();
            if (m_currentPlan != null)
            {
                var result = m_currentPlan.Execute();
                switch (result)
                {
                    case Plan.ExecutionResult.Successful:
                        Game.Log(Game.DebugCategory.AI, this, "Plan [" + m_currentPlan.Name + "] succeeded.");
                        m_currentPlan = null;
                        break;
                    case Plan.ExecutionResult.Failed:
                        Game.Log(Game.DebugCategory.AI, this, "Plan [" + m_currentPlan.Name + "] failed.");
                        // Stored by plan name with the current game time; CheckLastFailedTime
                        // reads it back.
                        m_failedPlanHistory[m_currentPlan.Name] = Game.Time.GetGameTime();
                        m_currentPlan = null;
                        break;
                }
            }

            foreach (var motive in m_motivations.Values)
            {
                motive.Update();
            }

            UpdateCombatLogic();
        }

        /// <summary>
        /// Returns early for a stubborn character with no threat. When a triggered motivation
        /// offers a plan, needPlanning becomes true even if that plan is not adopted, which keeps
        /// regimen plans out. A new plan replaces the current one only on strictly higher priority:
        /// a current plan of priority 2 keeps running against a new plan of priority 2. The chosen
        /// plan then gets its own Think.
        /// </summary>
        protected override void Think()
        {
            base.Think();

            if (Stubborn && !Threat.HasThreat())
            {
                return;
            }

            var needPlanning = false;

            // I/ find which motivation has the tallest amount of... motivation
            var highestDesire = FindHighestDesire();

            // II/ ask this motivation to provide last known plan that was best suited to resolve it
            if (highestDesire != null)
            {
                var bestPlan = highestDesire.FindBestPlan();
                if (bestPlan != null)
                {
                    // III/ update idea of last best plan of the mind and copy it to the acting part
                    var newPlan = new Plan(m_character, bestPlan);
                    if (newPlan != null)
                    {
                        needPlanning = true;
                        if (m_currentPlan == null || m_currentPlan.Priority < newPlan.Priority)
                        {
                            if (m_currentPlan != null)
                            {
                                m_currentPlan.Interrupt();
                            }
                            m_currentPlan = newPlan;
                        }
                    }
                }
            }
            else if (m_isInteracting)
            {
                // With no triggered motivation during an interaction, this skips both regimen
                // planning and the plan's Think.
                return;
            }

            // Regimen plans such as patrol or follow path run only when no motivation offered a
            // plan and nothing is active.
            if (!needPlanning && m_currentPlan == null)
            {
                // IV/ if still has nothing to do (most likely idle / scum), ask for some basic tasks
                var regimenPlan = FindRegimenPlan();
                if (regimenPlan != null)
                {
                    if (m_currentPlan == null || m_currentPlan.Name != regimenPlan.m_name)
                    {
                        if (m_currentPlan != null)
                        {
                            m_currentPlan.Interrupt();
                        }
                        m_currentPlan = new Plan(m_character, regimenPlan);
                    }
                }
            }

            if (m_currentPlan != null)
            {
                m_currentPlan.Think();
            }
            else
            {
                Game.Log(Game.DebugCategory.AI, this, "has no current plans");
            }
        }

        public void ClearPlan()
        {
            m_currentPlan = null;
        }

        /// <summary>
        /// Draws a debug box over the character in debug builds, and only when AI debugging is on.
        /// </summary>
        protected override void OnGUI()
        {
            base.OnGUI();

            if (!Debug.isDebugBuild || !Game.IsDebugging(Game.DebugCategory.AI))
            {
                return;
            }

            var position = Camera.main.WorldToScreenPoint(transform.position);
            // WorldToScreenPoint measures y from the bottom, but GUILayout measures from the top,
            // so y is flipped.
            position.y = Camera.main.pixelHeight - position.y;
            GUILayout.BeginArea(new Rect(position.x - 150, position.y + 5, 300, 100));
            string content = string.Empty;
            if (m_currentPlan != null && m_currentPlan.GetCurrentMove() != null)
            {
                // Reads a static field called "Name" from the move's type by reflection;
                // GetValue(null) works only because the field is static.
                var name = m_currentPlan.GetCurrentMove().GetType().GetField("Name");
                content += "Plan: " + m_currentPlan.Name + " Move: " + name.GetValue(null);
                // The worst threats may all be dead, and not yet culled while the game is paused.
                if (Threat.GetWorstThreat() != null)
                {
                    content += " " + Threat.GetWorstThreatLevel().ToString() + ": " + Threat.GetWorstThreat().m_name.First;
                }
                GUILayout.Box(content);
            }
            GUILayout.EndArea();
        }

        #endregion

        #region Plans and Motivation

        /// <summary>
        /// Returns the first triggered motivation in key order, not the one with the largest desire
        /// value.
        /// </summary>
        private Motivation FindHighestDesire()
        {
            foreach (var motivation in m_motivations)
            {
                if (motivation.Value.IsTriggered())
                {
                    return motivation.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Patrol stops take precedence over a follow path. A plan whose preconditions fail for
        /// this character gives null.
        /// </summary>
        protected virtual PlanData FindRegimenPlan()
        {
            PlanData result = null;
            if (m_patrolStops.Count > 0) result = Patrol;
            else if (m_followPath.Count > 0) result = Follow_Path;

            if (result != null && !result.CheckPreconditions(m_character))
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// TryGetValue leaves result at 0 when the plan never failed, so 0 means "no recorded
        /// failure".
        /// </summary>
        public float CheckLastFailedTime(string planName)
        {
            var result = 0f;
            m_failedPlanHistory.TryGetValue(planName, out result);
            return result;
        }

        #endregion

        /// <summary>
        /// Scan state. These defaults match Scan's default period (5) and angle (15), with a
        /// duration of 10.
        /// </summary>
        bool m_scanning;
        float m_scanAngle = 15;
        Vector3 m_scanDirection = Vector3.zero;
        float m_scanStartTime;
        float m_scanPeriod = 5f;
        float m_scanHalfPeriod = 2.5f;
        float m_scanDuration = 10;

        Vector3 m_noisePosition;
        /// <summary>
        /// Set by HearNoise and cleared by the first UpdateVision that handles it, so each noise
        /// gets one reaction.
        /// </summary>
        bool m_unhandledHeardNoise;
        bool m_voiceAlertInCooldown;
        const float m_voiceAlertCooldownSeconds = 5.0f;

        /// <summary>
        /// Only the first matching case runs, so a valid target hides shots, noises and scanning.
        /// While going to cover or fleeing, the target is watched only when it is within immediate
        /// range.
        /// </summary>
        protected override void UpdateVision()
        {
            var target = GetTarget();
            if (HasValidTarget() && !((GoingToCover || Fleeing) && !m_character.IsWithinImmediateRange(target)))
            {
                var targetPos = target.GetCenter();
                // Zeroing y keeps the view target at ground height.
                targetPos.y = 0;
                m_character.SetViewTarget(targetPos);
            }
            else if (Threat.HasHeardShots())
            {
                var calculatedShotPosition = Threat.GetCalculatedShotPosition();
                var myPos = GetPosition();
                var direction = calculatedShotPosition - myPos;
                // The view turns toward the shot only when CheckRayConnect, using the obstacle
                // layer mask, returns true.
                if (LOSHelper.CheckRayConnect(myPos, calculatedShotPosition, Vector3.Distance(myPos, calculatedShotPosition), 1 << Game.ObstacleLayer))
                {
                    m_character.SetViewDirection(direction.normalized);                    
                }
            }
            else if (m_unhandledHeardNoise)
            {
                // Cleared before the ray check, so a noise whose ray check fails is dropped, not
                // retried.
                m_unhandledHeardNoise = false;

                var myPos = GetPosition();
                var direction = m_noisePosition - myPos;
                if (LOSHelper.CheckRayConnect(myPos, m_noisePosition, Vector3.Distance(myPos, m_noisePosition), 1 << Game.ObstacleLayer))
                {
                    // A noise the character looks toward also ends any scan in progress.
                    m_scanning = false;
                    m_character.SetViewDirection(direction.normalized);
                }
            }
            else if (m_scanning)
            {
                var scanTime = GetScanTime();
                if (scanTime > m_scanDuration)
                {
                    m_scanning = false;
                    m_character.SetViewDirection(m_scanDirection);
                    return;
                }

                // The view swings between +angle and -angle around the starting direction. With
                // period 5, half-period 2.5 and angle 15: at 1 s, 1 % 5 = 1 < 2.5, giving +15°; at
                // 3.7 s, 3.7 % 5 = 3.7, giving -15°.
                var angle = scanTime % m_scanPeriod < m_scanHalfPeriod ? m_scanAngle : -m_scanAngle;

                var direction = Quaternion.AngleAxis(angle, Vector3.up) * (m_scanDirection);
                m_character.SetViewDirection(direction);
            }
            else
            {
                m_character.ClearView();
            }
        }

        /// <summary>
        /// Only the latest noise position is kept until UpdateVision handles it.
        /// </summary>
        public override void HearNoise(Vector3 noisePosition)
        {
            base.HearNoise(noisePosition);
            m_noisePosition = noisePosition;
            m_unhandledHeardNoise = true;
        }

        #region Threat/Combat Management

        /// <summary>
        /// Listeners hear every detection. The alert voice plays only at Alerted or Combat level,
        /// and at most once per 5-second cooldown; a game timer clears the cooldown flag.
        /// </summary>
        public void DetectThreat(Character threat, ThreatLevel level)
        {
            if (OnThreatDetected != null) OnThreatDetected(threat, level);

            if (!m_voiceAlertInCooldown && (level == ThreatLevel.Alerted || level == ThreatLevel.Combat))
            {
                // Initiate voice alert cooldown.
                m_voiceAlertInCooldown = true;
                m_character.PlayVoice(Voice.Type.Alert);
                Game.Time.SetTimer(
                    m_voiceAlertCooldownSeconds, 
                    () => m_voiceAlertInCooldown = false,
                    null,
                    false);
            }
        }

        /// <summary>
        /// The sweep centres on the current vision direction, taken at the moment of the call.
        /// </summary>
        public void Scan(float duration, float period = 5f, float angle = 15f)
        {
            m_scanDuration = duration;
            m_scanPeriod = period;
            m_scanHalfPeriod = period * 0.5f;
            m_scanAngle = angle;
            m_scanStartTime = Game.Time.GetGameTime();
            m_scanDirection = m_character.GetVisionDirection();
            m_scanning = true;
        }

        float GetScanTime()
        {
            var now = Game.Time.GetGameTime();
            return now - m_scanStartTime;
        }

        /// <summary>
        /// Runs once per UpdateLogic. A visible target builds up acquisition. An apparently dead
        /// target is cleared. A hidden target is kept until the forget timer runs out, unless the
        /// character follows blindly.
        /// </summary>
        protected virtual void UpdateCombatLogic()
        {
            var target = GetTarget();
            if (target != null)
            {
                if (target.IsApparentlyDead)
                {
                    ClearTarget();
                }
                else if (!Game.CharacterVisibility.HasLOS(m_character, target))
                {
                    if (!m_followBlindly)
                    {
                        if (m_forgetTargetTimer <= 0)
                        {
                            var threatMemory = Threat.GetMemory();
                            // Pursues only with a weapon drawn or being drawn, against a target
                            // remembered at Fatal level whose last known spot is within 5 units (a
                            // squared distance of 25).
                            if (IsWeaponDrawnOrBeingDrawn
                                && threatMemory.ContainsKey(target)
                                && threatMemory[target].ThreatLevel == ThreatLevel.Fatal)
                            {
                                if ((m_character.GetPosition() - threatMemory[target].LastKnownLocation).sqrMagnitude < m_maxPursueSqrDistance)
                                {
                                    MoveTo(threatMemory[target].LastKnownLocation, delegate
                                    {
                                        var currentTarget = GetTarget();
                                        if (currentTarget != null && !Game.CharacterVisibility.HasLOS(m_character, currentTarget))
                                        {
                                            // If the target is still out of sight on arrival, the
                                            // character scans for 12 seconds (m_maxAcquireDistance
                                            // is passed as the duration), with a 3-second period
                                            // and a 20° swing.
                                            Scan(m_maxAcquireDistance, 3, 20);
                                        }

                                    }, null, 0.1f);
                                    // Returning here skips ClearTarget, so the target is kept
                                    // during the pursuit.
                                    return;
                                }
                            }
                            ClearTarget();
                        }
                        else
                        {
                            m_forgetTargetTimer -= Time.deltaTime;
                        }
                    }
                }
                else
                {
                    AcquireTarget(target);
                }
            }
            else
            {
                // With no target, only a Suspicious worst threat becomes the target here.
                var worstThreatLevel = Threat.GetWorstThreatLevel();
                if (worstThreatLevel == ThreatLevel.Suspicious)
                {
                    var suspect = Threat.GetWorstThreat();
                    SetTarget(suspect);
                }
            }
        }

        const float m_maxAcquireDistance = 12.0f;
        const float m_minAcquireDistance = 3.0f;
        const float m_fleeDistance = 10.0f;
        float m_forgetTargetTimer;
        const float m_forgetTargetTime = 2.0f;
        /// <summary>
        /// A squared distance, so the pursuit range is 5 units.
        /// </summary>
        const float m_maxPursueSqrDistance = 25.0f;
        float m_acquireSpeedAtMinDistance = 10f;
        float m_acquireSpeedAtMaxDistance = 1f;

        /// <summary>
        /// Speed goes linearly from 10 per second at 3 units or closer to 1 per second at 12 units
        /// or farther. At 7.5 units, t = (7.5−3)/9 = 0.5 and speed = 5.5, so reaching 1 takes about
        /// 0.18 s. Accumulation stops once the value reaches 1.
        /// </summary>
        void AcquireTarget(Character target)
        {
            if (m_targetAcquisition >= 1) 
                return;

            var distance = Vector3.Distance(target.GetPosition(), GetPosition());
            var t = Mathf.InverseLerp(m_minAcquireDistance, m_maxAcquireDistance, distance);
            var acquireSpeed = Mathf.Lerp(m_acquireSpeedAtMinDistance, m_acquireSpeedAtMaxDistance, t);
            m_targetAcquisition += acquireSpeed * Time.deltaTime;
        }

        public bool IsSafe()
        {
            // Without a Survival motivation (an outlaw), safe once no threat is worse than
            // curious, the level above which Survival triggers.
            Motivation survival;
            return TryGetMotivation(Motivation.Type.Survival, out survival) ? !survival.IsTriggered() : Threat.GetWorstThreatLevel() <= ThreatLevel.Curious;
        }

        /// <summary>
        /// Setting the same target again changes nothing and keeps its acquisition progress. Any
        /// other change resets acquisition to 0, and a non-null target restarts the 2-second forget
        /// timer.
        /// </summary>
        public override void SetTarget(Character target)
        {
            var oldTarget = GetTarget();
            if (oldTarget == target) return;

            base.SetTarget(target);

            if (target != null)
            {
                m_forgetTargetTimer = m_forgetTargetTime;
            }

            // The point-of-interest flash appears only when a visible, non-friendly character goes
            // from having no target to having one.
            if (m_character.Visible && !m_character.IsFriendly && oldTarget == null && target != null)
            {
                Game.UI.POIManager.Flash(this, 0.5f, 2);
            }

            m_targetAcquisition = 0.0f;
        }

        /// <summary>
        /// All three checks must pass: the base approval, acquisition above 1, and, when the target
        /// is player-owned, this character being hostile and visible.
        /// </summary>
        public override bool ApprovesFire()
        {
            return base.ApprovesFire() && TargetAcquired() && IsFriendlyAndVisibleWhenShootingPlayer();
        }

        bool TargetAcquired()
        {
            return m_targetAcquisition > 1;
        }

        bool IsFriendlyAndVisibleWhenShootingPlayer()
        {
            var target = GetTarget();
            if (target != null && target.IsPlayerOwned())
            {
                return m_character.IsFriendly == false && m_character.Visible;
            }

            return true;
        }

        /// <summary>
        /// Both alert paths pass the threat straight to the Threat object, which updates the
        /// character's threat memory.
        /// </summary>
        public virtual void OnLocalAlerted(Character threat, ThreatLevel level)
        {
            Threat.InformThreat(threat, level);
        }

        public virtual void OnSharedAlerted(Character threat, ThreatInfo info)
        {
            Threat.InformSharedThreat(threat, info);
        }

        public void ShootingStarts()
        {
            if (OnStartedShooting != null) OnStartedShooting();
        }

        #endregion

        public void IgnoreThreat(Character threat)
        {
            Threat.Ignore(threat);
        }

        /// <summary>
        /// Set only by Bribe; nothing in this class clears it.
        /// </summary>
        private bool m_bribed;
    }
}
