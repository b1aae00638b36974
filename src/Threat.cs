using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// An optional layer that can be enabled for enemies. Checks for threat level of player and other characters and
    /// keep tabs on the current worst within a depreciating window.
    /// </summary>
    public class ThreatInfo
    {
        /// <summary>
        /// Per-character memory entry: the highest level seen and where the character was last
        /// known to be.
        /// </summary>
        public ThreatInfo(ThreatLevel level, Vector3 lastKnownLocation)
        {
            ThreatLevel = level;
            LastKnownLocation = lastKnownLocation;
        }

        public ThreatLevel ThreatLevel { get; set; }

        public Vector3 LastKnownLocation { get; set; }

        /// <summary>
        /// Shared and per-AI memory store clones, so raising a level in one memory does not change
        /// another.
        /// </summary>
        public ThreatInfo Clone()
        {
            return new ThreatInfo(ThreatLevel, LastKnownLocation);
        }
    }

    public class Threat
    {
        private AIController m_owner;
        private Character m_character;

        // Summary: Whether this AI shares information about threats with others.
        private bool m_shareMemory;

        // Summary: To make enemies forget the player, e.g. when they have died allowing other AI to rely on the
        // player's corpse instead.
        private bool m_disabled;

        private bool m_usesCountdown;

        // Summary: characters get ignored if they've done something sufficiently emberassing.
        private List<Character> m_ignoreList = new List<Character>();

        // Summary: This tracks the player for a short while before updating actual threat lookup.
        private Dictionary<Character, float> m_recognitionList = new Dictionary<Character, float>();

        // Summary: Tracks when a player was last seen for the purposes of sharing their info.
        private Dictionary<Character, float> m_lastSeenList = new Dictionary<Character, float>();

        // Summary: Memory of specific threats.
        private Dictionary<Character, ThreatLevel> m_threats = new Dictionary<Character, ThreatLevel>();
        private Dictionary<Character, ThreatInfo> m_memory = new Dictionary<Character, ThreatInfo>();

        // Summary: Used by all threats at all times to track a shared awareness of certain characters.
        private static Dictionary<Character, ThreatInfo> m_sharedMemory = new Dictionary<Character, ThreatInfo>();

        // Summary: This creates a time in which the players are visible to threats before they take game action.
        private float m_countdown = m_maxCountdown;
        private const float m_maxCountdown = 10.0f;
        private const float m_countupRate = 0.25f;

        /// <summary>
        /// Squared metres; 36 means an awareness radius of 6.
        /// </summary>
        private float m_awarenessSqrDistance = 36.0f;
        private float m_recognitionSeconds = 0.375f;

        // Summary: When characters hear shots, they save information for use later.
        private Queue<KeyValuePair<float, Vector3>> m_heardShotMemory = new Queue<KeyValuePair<float, Vector3>>();
        private const float m_heardShotScore = 100.0f;
        private const float m_heardShotRememberDuration = 10.0f;

        // Summary: Allow AI to discriminate between dead bodies in their midst.
        private List<Character> m_seenBodyHistory = new List<Character>();
        private Character m_latestSeenBody = null;

        public void Init(AIController owner)
        {
            m_owner = owner;
            // Subscribes without a matching unsubscribe, so the owner keeps this Threat alive as
            // long as it fires OnHearShot.
            m_owner.OnHearShot += HandleHeardShot;

            m_character = m_owner.GetCharacter();
            m_shareMemory = false;
        }
        public void SetSharedMemory(bool shareMemory)
        {
            m_shareMemory = shareMemory;
        }
        public void Update()
        {
            UpdateThreats();
            UpdateShots();
            UpdateDeadBodies();
        }

        // Summary: Allow this AI to forget a character.
        public void Ignore(Character threat)
        {
            // The ignore entry outlives Disable and blocks all later information about this
            // character.
            m_ignoreList.Add(threat);
            m_threats.Remove(threat);
        }
        // Summary: This AI can no longer acknowledge threats.
        public void Disable ()
        {
            m_disabled = true;
            m_shareMemory = false;

            m_recognitionList.Clear();
            m_lastSeenList.Clear();
            m_threats.Clear();
            m_memory.Clear();

            // Disabling resets the countdown but leaves heard shots and seen bodies intact.
            m_countdown = m_maxCountdown;
        }

        public bool UsesCountdown
        {
            get
            {
                return m_usesCountdown;
            }
        }
        public void SetAwarenessDistance(float distance)
        {
            m_awarenessSqrDistance = distance * distance;
        }
        public void SetRecognitionSeconds(float seconds)
        {
            // Recognition is limited to 0..5 seconds; 0 still needs two consecutive frames in
            // view, one to enter the list and one to confirm.
            m_recognitionSeconds = Mathf.Clamp(seconds, 0.0f, 5.0f);
        }

        // Summary: Update past, present, and future threats to determine their motived and remember them. 
        private void UpdateThreats()
        {
            if (m_disabled)
            {
                return;
            }

            // Dead threats are dropped first so they are neither shared nor re-remembered this
            // frame.
            CullThreats();

            float time = Game.Time.GetGameTime();
            // Update all past threats and remember if they're going to be fatal.
            foreach (Character threat in m_threats.Keys.ToList())
            {
                if(m_memory.ContainsKey(threat))
                {
                    // Memory only ever raises a level; a lower current level never downgrades it.
                    if(m_memory[threat].ThreatLevel < m_threats[threat])
                    {
                        m_memory[threat].ThreatLevel = m_threats[threat];
                    }
                    if(Game.CharacterVisibility.HasFOV(m_character, threat))
                    {
                        m_memory[threat].LastKnownLocation = threat.GetPosition();
                    }
                }
                else
                {
                    m_memory.Add(threat, new ThreatInfo(m_threats[threat], threat.GetPosition()));
                }

                // Share player threats with other AI in the case the ai has not seen them for sufficient time.
                if (m_lastSeenList.ContainsKey(threat) 
                    && !Game.CharacterVisibility.HasFOV(m_character, threat) 
                    && time - m_lastSeenList[threat] > Game.Difficulty.m_shareThreatTime)
                {
                    m_threats.Remove(threat);
                    if(m_memory.ContainsKey(threat) && m_owner.GetOccupation() != Occupation.Outlaw)
                    {
                        UpdateSharedMemory(threat, m_memory[threat]);
                    }                        
                }
            }

            {
                // Filter out new threats that are in our line of sight and even bother to processes them.
                List<Character> potentialThreats = Game.CharacterVisibility.WhoAreInFOV(m_character)
                    .Where(threat => threat.IsHostileTo(m_character) && !m_ignoreList.Contains(threat))
                    .ToList();

                // Remove detailed data for characters no longer in sight.
                foreach (Character p in m_recognitionList.Keys.ToList())
                {
                    // Leaving FOV resets recognition progress, so a character must stay in view
                    // continuously to be recognised.
                    if (!potentialThreats.Contains(p))
                    {
                        m_recognitionList.Remove(p);
                    }
                }
                foreach (Character threat in potentialThreats)
                {
                    m_lastSeenList[threat] = time;
                    ThreatLevel level = AssessCharacter(threat);

                    // When a potential threat does not crumble within our recognition time,
                    // it gets added to our lasting lookup and can be detected correctly.
                    if (!m_threats.ContainsKey(threat) || m_threats[threat] < level)
                    {   
                        if (!m_recognitionList.ContainsKey(threat))
                        {
                            m_recognitionList.Add(threat, 0.0f);
                        }
                        else
                        {
                            m_recognitionList[threat] += Time.deltaTime;
                            if (m_recognitionList[threat] > m_recognitionSeconds)
                            {
                                m_threats[threat] = level;
                                DetectThreat(threat, level);
                                // Reset so a further escalation needs a fresh recognition window.
                                m_recognitionList[threat] = 0.0f;
                            }
                        }
                    }
                }
                // This threat starts to countdown before enemies take action.
                if (m_usesCountdown)
                {
                    UpdateCountdown();
                }
            }
        }

        // Summary: As detection of player begins to increase, a 10 second countdown begins as a
        // way of allow player to counter the perception of enemies.
        // If the player gets in new cover he can resumse the countdown.
        private void UpdateCountdown()
        {
            ThreatLevel level = GetWorstThreatLevel();

            if(level == ThreatLevel.Fatal)
            {
                // A Fatal threat empties the countdown at once, so any later drop to Dangerous
                // will immediately promote again.
                if (m_countdown > 0.0f)
                {
                    m_countdown = 0.0f;
                }
            }
            else if(level == ThreatLevel.Dangerous)
            {
                m_countdown -= Time.deltaTime;

                // Countdown fail!
                if(m_countdown <= 0.0f)
                {
                    // Only threats at exactly Dangerous are promoted; Suspicious ones stay as they
                    // are.
                    PromoteThreatsToFatal();
                    m_countdown = 0.0f;
                }
            }
            else
            {
                // Count back up if the countdown wasn't started.
                if(m_countdown < m_maxCountdown)
                {
                    m_countdown += Time.deltaTime * m_countupRate;
                }

                if(m_countdown > m_maxCountdown)
                {
                    m_countdown = m_maxCountdown;
                }
            }
        }
        private void PromoteThreatsToFatal()
        {
            // This is a win state for the player, so all enemies become fatal instantly...
            if(m_threats.Count > 0)
            {
                List<Character> threats = m_threats.Keys.ToList();
                foreach (Character threat in threats)
                {
                    if(m_threats[threat] == ThreatLevel.Dangerous)
                    {
                        m_threats[threat] = ThreatLevel.Fatal;
                        DetectThreat(threat, ThreatLevel.Fatal);
                    }
                }
            }
        }

        public string GetCountdown()
        {
            // Rounded up so the display reads 1 until the timer actually reaches zero, e.g. 0.2
            // shows as 1.
            return Mathf.Ceil(m_countdown).ToString();
        }

        private ThreatLevel AssessCharacter(Character potentialThreat)
        {
            if (potentialThreat == null)
            {
                return ThreatLevel.None;
            }
            if(m_owner.Aggressive)
            {
                // Aggressive AI treat every seen character as Fatal before the character's own
                // adjustment.
                return potentialThreat.AdjustThreatLevel(ThreatLevel.Fatal);
            }

            ThreatLevel level = ThreatLevel.None;
            if(m_character.IsHostileTo(potentialThreat))
            {
                if(potentialThreat.IsWeaponDrawn)
                {
                    // A drawn weapon becomes Fatal only while an unexpired heard shot is
                    // remembered.
                    if(HasHeardShots())
                    {
                        level = ThreatLevel.Fatal;
                    }
                    else
                    {
                        level = ThreatLevel.Dangerous;
                    }
                }
                else if(potentialThreat.m_occupation == Occupation.Outlaw && potentialThreat.Controller != null && potentialThreat.Controller.IsInCover())
                {
                    // Players wait in cover hiding out of sight. In this case, the player will take an attack initiative.
                    level = ThreatLevel.Dangerous;
                }
                else
                {
                    Vector3 heading = m_character.GetPosition() - potentialThreat.GetPosition();
                    // Strict comparison: a character exactly at the awareness radius is not
                    // Suspicious.
                    if(m_awarenessSqrDistance > heading.sqrMagnitude)
                    {
                        level = ThreatLevel.Suspicious;
                    }
                }
            }

            level = potentialThreat.AdjustThreatLevel(level);

            // Combine with global threat level to make faster and more determined decision making.
            ThreatLevel globalLevel = m_sharedMemory.ContainsKey(potentialThreat) ? m_sharedMemory[potentialThreat].ThreatLevel : ThreatLevel.None;
            // A Fatal shared entry overrides anything seen locally; lesser shared levels can only
            // lift None to Suspicious.
            if (globalLevel == ThreatLevel.Fatal)
            {
                level = globalLevel;
            }
            else if(level == ThreatLevel.None && globalLevel > ThreatLevel.Suspicious)
            {
                level = ThreatLevel.Suspicious;
            }

            return level;
        }
        public Dictionary<Character, ThreatInfo> GetMemory()
        {
            return m_memory;
        }
        private void CullThreats()
        {
            // Remove!
            if(m_threats.Count > 0)
            {
                List<Character> threats = m_threats.Keys.ToList();
                foreach (Character threat in threats)
                {
                    if (threat.IsApparentlyDead)
                    {
                        m_threats.Remove(threat);
                    }
                }
            }
            if (m_memory.Count > 0)
            {
                List<Character> remembered = m_memory.Keys.ToList();
                foreach (Character character in remembered)
                {
                    if (character.IsApparentlyDead)
                    {
                        m_memory.Remove(character);
                    }
                }
            }
        }

        public static ThreatLevel GetGlobalThreatLevel(Character player)
        {
            ThreatLevel level = ThreatLevel.None;
            ThreatInfo info = null;
            if(m_sharedMemory.TryGetValue(player, out info))
            {
                level = info.ThreatLevel;
            }
            return level;
        }
        public static void SetGlobalThreatLevel(Character player, ThreatLevel level)
        {
            // Replaces any shared entry the character already has.
            m_sharedMemory[player] = new ThreatInfo(level, player.GetPosition());
        }
        public static void UpdateSharedMemory(Character threat, ThreatInfo info)
        {
            // Post Fatal threats into the shared memory to improve AI performance.
            if (info.ThreatLevel == ThreatLevel.Fatal && !m_sharedMemory.ContainsKey(threat))
            {
                m_sharedMemory.Add(threat, info.Clone());
            }
        }

        public bool HasThreat()
        {
            return m_threats.Count > 0;
        }
        public bool HasThreat(ThreatLevel level)
        {
            return m_threats.ContainsValue(level);
        }
        public ThreatLevel GetWorstThreatLevel()
        {
            if(m_threats.Count == 0)
            {
                return ThreatLevel.None;
            }
            // Relies on ThreatLevel ordering so that Fatal is the maximum.
            return m_threats.Values.Max();
        }
        public Character GetWorstThreat()
        {
            ThreatLevel worstLevel = GetWorstThreatLevel();
            IEnumerable<Character> worstThreats = m_threats
                .Where(kvp => worstLevel.Equals(kvp.Value) && !kvp.Key.IsApparentlyDead)
                .Select(pair => pair.Key);

            if (worstThreats.Count() > 0)
            {
                // Among equally bad threats the nearest one, by squared distance, is returned.
                worstThreats = worstThreats.OrderBy(threat => Vector3.SqrMagnitude(threat.GetPosition() - m_character.GetPosition()));
                return worstThreats.FirstOrDefault();
            }
            return null;
        }
        public List<Character> GetThreats(ThreatLevel minThreatLevel = ThreatLevel.Suspicious)
        {
            IEnumerable<Character> realThreats = m_threats.Where(kvp => minThreatLevel <= kvp.Value)
                .Select(pair => pair.Key);
            return realThreats.ToList();
        }

        public ThreatLevel GetThreatLevel(Character threat)
        {
            if(!m_threats.ContainsKey(threat))
            {
                return ThreatLevel.None;
            }
            return m_threats[threat];
        }
        // Summary: For special cases when an AI knows a character without detection.
        public void ForceSee(Character target)
        {
            m_lastSeenList[target] = Game.Time.GetGameTime();
        }

        public void InformThreat(Character threat, ThreatLevel level)
        {
            if (m_disabled || threat == null || m_ignoreList.Contains(threat))
            {
                return;
            }

            // The threat's own adjustment is applied before comparing, so a raise that the threat
            // adjusts down is ignored.
            level = threat.AdjustThreatLevel(level);
            if (!m_threats.ContainsKey(threat))
            {
                // If they don't have this threat, add it up.
                m_threats.Add(threat, level);

                DetectThreat(threat, level);
            }
            else if (m_threats[threat] < level)
            {
                // If this character is a new bigger threat, alert their senses.
                m_threats[threat] = level;

                DetectThreat(threat, level);
            }
        }
        public void InformSharedThreat(Character threat, ThreatInfo info)
        {
            if(m_disabled || m_ignoreList.Contains(threat))
            {
                return;
            }

            InformThreat(threat, info.ThreatLevel);
            // Overwrites local memory even if it held a higher level or a newer location.
            m_memory[threat] = info.Clone();
            UpdateSharedMemory(threat, info);
        }
        private void DetectThreat(Character threat, ThreatLevel level)
        {
            if (m_disabled || m_ignoreList.Contains(threat))
            {
                return;
            }
            m_owner.DetectThreat(threat, level);
        }
        public bool Contains(Character threat)
        {
            return m_threats.ContainsKey(threat);
        }

        private void UpdateShots()
        {
            float time = Game.Time.GetGameTime();
            if (m_heardShotMemory.Count > 0)
            {
                // Removes at most one expired shot per frame; older shots left behind drain over
                // the following frames.
                if (time - m_heardShotMemory.Peek().Key > m_heardShotRememberDuration)
                {
                    m_heardShotMemory.Dequeue();
                }
            }
        }

        public bool HasHeardShots()
        {
            return m_heardShotMemory.Count > 0;
        }

        private void HandleHeardShot(Character shooter, Vector3 position)
        {
            if (m_disabled || m_ignoreList.Contains(shooter))
            {
                return;
            }

            Game.Log(Game.DebugCategory.Combat, m_owner, "Has heard a shot");

            if ((Game.Instance.MissionModule != null && Game.Instance.MissionModule.InaudibleGunshots) || (m_character == shooter || !m_character.IsHostileTo(shooter)))
            {
                return;
            }
            // Seeing the shooter replaces the guess from heard shots with direct sight.
            if (Game.CharacterVisibility.HasLOS(m_character, shooter))
            {
                m_heardShotMemory.Clear();
                Game.Log(Game.DebugCategory.Combat, m_owner, "Clears heard shot");
            }
            if (Game.CharacterVisibility.HasFOV(m_character, shooter))
            {
                // Written straight into the threat table, bypassing recognition, adjustment and
                // DetectThreat, so the owner is not notified here.
                m_threats[shooter] = ThreatLevel.Fatal;
            }
            else
            {
                m_heardShotMemory.Enqueue(new KeyValuePair<float, Vector3>(Game.Time.GetGameTime(), position));
                Game.Log(Game.DebugCategory.Combat, m_owner, "Queues a shot");
            }
        }
        public Vector3 GetCalculatedShotPosition()
        {
            float time = Game.Time.GetGameTime();
            Vector3 pos = Vector3.zero;
            float weight = 0.0f;
            foreach (var kvp in m_heardShotMemory)
            {
                // Recent shots weigh more: a shot heard now counts ten times a 9 s old one.
                float coeff = 1.0f - (time - kvp.Key) / m_heardShotRememberDuration;
                pos += coeff * kvp.Value;
                weight += coeff;
            }
            // With no remembered shots, weight is 0 and the result is NaN; check HasHeardShots
            // first.
            pos /= weight;

            return pos;
        }
        public void ClearHeardShots()
        {
            m_heardShotMemory.Clear();
        }

        private void UpdateDeadBodies()
        {
            HashSet<Character> peers = Game.CharacterVisibility.WhoAreInFOV(m_character);

            List<Character> deadpeers = peers.Where(body => body.IsApparentlyDead).ToList();
            foreach (Character seen in deadpeers)
            {
                // Each body counts once; the history is never cleared, so SeenDeadBodies stays
                // true once true.
                if (!m_seenBodyHistory.Contains(seen))
                {
                    m_seenBodyHistory.Add(seen);
                    m_latestSeenBody = seen;
                }
            }
        }
        public bool SeenDeadBodies()
        {
            return m_seenBodyHistory.Count > 0;
        }
        public Character GetLatestSeenBody()
        {
            return m_latestSeenBody;
        }
        public void ClearLatestSeenBody()
        {
            m_latestSeenBody = null;
        }
    }
}
