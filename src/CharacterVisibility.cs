using LOS;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Boomtown
{
    // Summary: Accessible class which other classes can consult to ask about information about
    // anyone other character.
    public class CharacterVisibility
    {
        /// <summary>
        /// Per-frame snapshots rebuilt by Update; callers of WhoAreInLOS/WhoAreInFOV get these live
        /// sets, so their contents change on the next Update.
        /// </summary>
        private HashSet<CharacterLOSVisInfo> m_infos = new HashSet<CharacterLOSVisInfo>();
        private Dictionary<Character, CharacterVision> m_visionLookup = new Dictionary<Character, CharacterVision>();
        private HashSet<Character> m_visible = new HashSet<Character>();
        private bool m_showBlips;

        // Summary: Used by a character to tell this system to store information about their own LOS/FOV.
        public void Register(CharacterLOSVisInfo info)
        {
            m_infos.Add(info);
        }
        // Summary: Used by a character to tell this system to create a lookup for them in a dictionary.
        public void Register(Character observer)
        {
            // Dictionary.Add throws if the same observer registers twice; every character that
            // appears in anyone's LOS or FOV list must be registered here, or Update throws on the
            // lookup.
            m_visionLookup.Add(observer, new CharacterVision());
        }
        // Summary: Like above, but for garbage collection.
        public void Unregister(CharacterLOSVisInfo info)
        {
            m_infos.Remove(info);
        }
        // Summary: Like above, but for garbage collection.
        public void Unregister(Character observer)
        {
            m_visionLookup.Remove(observer);
        }

        public void EnableBlips(bool value)
        {
            m_showBlips = value;
        }

        // Summary: For performance reasons, this system does most LOS checks itself by keeping a lists of everyone's
        // warious LOS updates its own lookups accordingly.
        public void Update()
        {
            // Clear and refill rather than reallocate, so the sets handed out earlier stay the
            // same objects between frames.
            foreach (KeyValuePair<Character, CharacterVision> p in m_visionLookup)
            {
                p.Value.Clear();
            }
            m_visible.Clear();

            foreach (CharacterLOSVisInfo info in m_infos)
            {
                Character observer = info.Owner;

                // Lookup is inverted: the info belongs to the observer, and the observer is added
                // to each seen character's LOS set. HasLOS(a, b) therefore asks whether b's info
                // lists a.
                foreach (Character charWithLOS in info.CharactersWithLOS)
                {
                    CharacterVision updateVision = m_visionLookup[charWithLOS];
                    updateVision.LOS.Add(observer);
                    // An observer counts as visible only while a living player-owned character has
                    // it in LOS; dead or AI characters never make anyone visible.
                    if (!charWithLOS.IsDead && charWithLOS.IsPlayerOwned())
                    {
                        m_visible.Add(observer);
                    }
                }

                foreach (Character charWithFOV in info.CharactersWithFOV)
                {
                    CharacterVision updateVision = m_visionLookup[charWithFOV];
                    updateVision.FOV.Add(observer);
                }
            }
        }   

        // Summary: To be used to ask who's in LOS of a character specifically.
        public HashSet<Character> WhoAreInLOS(Character inquirer)
        {
            // Throws KeyNotFoundException for a character that never registered or has already
            // unregistered.
            return m_visionLookup[inquirer].LOS;
        }
        public bool HasLOS(Character observer, Character target)
        {
            return m_visionLookup[observer].LOS.Contains(target);
        }
        public HashSet<Character> WhoAreInFOV(Character inquirer)
        {
            return m_visionLookup[inquirer].FOV;
        }
        public bool HasFOV(Character observer, Character target)
        {
            return m_visionLookup[observer].FOV.Contains(target);
        }
        // Summary: To be used by allied characters who want to know if this character is visibile to enemies.
        public bool AmIVisible(Character inquirer)
        {
            return m_visible.Contains(inquirer);
        }
        // Summary: To be used by any character who wants to make assesments of what oher characters have in their view.
        public List<Character> WhoHaveMeInFOV(Character inquirer)
        {
            // Reads the LOS component's sources directly rather than the per-frame sets, so it
            // does not depend on Update having run; only FOV sources are counted, and the root
            // object is assumed to carry a Character.
            return inquirer.GetVisInfo().VisibleSources
                .Where(source => source is CharacterFOVSource)
                .Select(source => source.GameObject.transform.root.GetComponent<Character>())
                .ToList();
        }

        public bool AreBlipsEnabled()
        {
            return m_showBlips;
        }

        public bool HasSightTo(Character inquirer, Vector3 targetPos)
        {
            // Obstacles and doors block the ray; the ray is capped at the standard view distance.
            return LOSHelper.CheckRayConnect(inquirer.GetVisionPosition(), targetPos, Character.StandardViewDistance, (1 << Game.ObstacleLayer) | (1 << Game.DoorLayer));
        }
        public bool IsVisibleToPlayers(Vector3 targetPos)
        {
            return Game.PlayerInput.GetControlled().Any(kvp => HasSightTo(kvp.Value.GetCharacter(), targetPos));
        }
        public bool IsPerceived(Character target)
        {
            // Squared distances are compared to avoid a square root; only perceptive players can
            // perceive.
            foreach (Character player in Game.PlayerInput.GetPlayers().Where(player => player.Perceptive))
            {
                if(player.GetSqrDistance(target) < Character.StandardPerceiveSqrDistance)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
