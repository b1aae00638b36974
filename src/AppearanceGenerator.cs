/*
 * Turns the saved path cache into loaded sprite lists and hands out random character appearances.
 * Init must run first: it loads AppearanceData, loads every listed spritesheet with
 * Resources.LoadAll, and files the results either by occupation or, for outlaws, into per-gender
 * lists of sets in cache order. Generate picks a random head and body spritesheet for an
 * occupation and sends outlaws to GenerateOutlaw. GenerateOutlaw also records gender, set and
 * indices so that Appearance can later rebuild its sprites through GetOutlawSprites. Lookup
 * failures in Generate and GenerateOutlaw are caught, logged and returned as null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Boomtown
{
    public class AppearanceGenerator
    {
        /// <summary>
        /// Each inner list holds all sprites sliced from one spritesheet.
        /// </summary>
        private class OccupationAppearances
        {
            public List<List<Sprite>> m_heads = new List<List<Sprite>>();
            public List<List<Sprite>> m_bodies = new List<List<Sprite>>();
            public float m_headHeight;
            public bool m_headStaysOnTop;
        }

        private class OutlawAppearances : OccupationAppearances
        {
            public Character.Gender m_gender;
            public string m_set;
        }

        /// <summary>
        /// One entry per non-outlaw occupation; a later cache entry for the same occupation
        /// overwrites an earlier one.
        /// </summary>
        private Dictionary<Occupation, OccupationAppearances> m_appearances = new Dictionary<Occupation, OccupationAppearances>();
        /// <summary>
        /// A set's position in its gender's list is the set index stored in Appearance.m_set.
        /// </summary>
        private Dictionary<Character.Gender, List<OutlawAppearances>> m_outlawAppearances = new Dictionary<Character.Gender, List<OutlawAppearances>>();

        public void Init()
        {
            AppearanceData data = AppearanceData.Load();

            foreach (var cache in data.m_appearances)
            {
                if (cache is AppearanceData.OutlawAppearancesCache)
                {
                    var outlawCache = cache as AppearanceData.OutlawAppearancesCache;

                    OutlawAppearances outlaw = new OutlawAppearances();
                    outlaw.m_heads = LoadSpritesheets(outlawCache.m_heads);
                    outlaw.m_bodies = LoadSpritesheets(outlawCache.m_bodies);
                    outlaw.m_headHeight = cache.m_headHeight;
                    outlaw.m_headStaysOnTop = cache.m_headStaysOnTop;

                    if (!m_outlawAppearances.ContainsKey(outlawCache.m_gender))
                    {
                        m_outlawAppearances[outlawCache.m_gender] = new List<OutlawAppearances>();
                    }

                    m_outlawAppearances[outlawCache.m_gender].Add(outlaw);
                    continue;
                }

                OccupationAppearances appearances = new OccupationAppearances();
                appearances.m_heads = LoadSpritesheets(cache.m_heads);
                appearances.m_bodies = LoadSpritesheets(cache.m_bodies);
                appearances.m_headHeight = cache.m_headHeight;
                appearances.m_headStaysOnTop = cache.m_headStaysOnTop;

                m_appearances[cache.m_occupation] = appearances;
            }
        }

        public List<List<Sprite>> LoadSpritesheets(List<string> paths)
        {
            List<List<Sprite>> sprites = new List<List<Sprite>>();

            foreach (var path in paths)
            {
                Sprite[] load = Resources.LoadAll<Sprite>(path);
                // Empty loads are dropped, so the list positions used as head and body ids refer
                // to this filtered list, not to the cache's path list.
                if (load.Length == 0)
                {
                    Debug.LogError("Failed to load character sprites at " + path);
                    continue;
                }

                sprites.Add(load.ToList());
            }

            return sprites;
        }

        public Appearance Generate(Occupation occupation, Character.Gender gender)
        {
            // The catch covers a missing occupation key and empty head or body lists, where
            // Random.Range(0, 0) returns 0 and indexing the empty list throws.
            try
            {
                if (occupation == Occupation.Outlaw)
                {
                    return GenerateOutlaw(gender);
                }

                OccupationAppearances prePackaged = m_appearances[occupation];

                Appearance appearance = new Appearance();
                // The integer Random.Range excludes its upper bound, so any index from 0 to Count
                // - 1 can be picked.
                appearance.m_headSprites = prePackaged.m_heads[UnityEngine.Random.Range(0, prePackaged.m_heads.Count)];
                appearance.m_bodySprites = prePackaged.m_bodies[UnityEngine.Random.Range(0, prePackaged.m_bodies.Count)];
                appearance.m_headHeight = prePackaged.m_headHeight;
                appearance.m_headStaysOnTop = prePackaged.m_headStaysOnTop;
                // Range(0, 4) gives 0 to 3, so about one character in four is left-handed.
                appearance.m_leftHanded = UnityEngine.Random.Range(0, 4) == 0;

                return appearance;
            }
            catch
            {
                Debug.LogError(occupation + " not found in appearance dictionary. Please regenerate cache.");
            }

            return null;
        }

        /// <summary>
        /// A specifySet of -1 means pick a random set; any other value is used as given, and an
        /// out-of-range value is caught below.
        /// </summary>
        public Appearance GenerateOutlaw(Character.Gender gender, int specifySet = -1)
        {
            try
            {
                var sets = m_outlawAppearances[gender];

                if (specifySet == -1)
                {
                    specifySet = UnityEngine.Random.Range(0, sets.Count);
                }

                OutlawAppearances appearanceSet = sets[specifySet];

                Appearance appearance = new Appearance();

                int headId = UnityEngine.Random.Range(0, appearanceSet.m_heads.Count);
                appearance.m_headSprites = appearanceSet.m_heads[headId];

                int bodyId = UnityEngine.Random.Range(0, appearanceSet.m_bodies.Count);
                appearance.m_bodySprites = appearanceSet.m_bodies[bodyId];

                appearance.m_headHeight = appearanceSet.m_headHeight;
                appearance.m_headStaysOnTop = appearanceSet.m_headStaysOnTop;
                appearance.m_leftHanded = UnityEngine.Random.Range(0, 4) == 0;

                appearance.m_gender = gender;
                // These indices are what Appearance serializes to find the same sprites again.
                appearance.m_set = specifySet;
                appearance.m_headId = headId;
                appearance.m_bodyId = bodyId;

                return appearance;
            }
            catch
            {
                Debug.LogError("Error loading outlaw appearance. Please regenerate cache.");
            }

            return null;
        }

        /// <summary>
        /// Has no catch, so an unknown gender or an out-of-range set, head or body index throws to
        /// the caller, such as Appearance's deserialization constructor.
        /// </summary>
        public void GetOutlawSprites(Character.Gender gender, int set, int headId, int bodyId, out List<Sprite> headSprites, out List<Sprite> bodySprites)
        {
            var sets = m_outlawAppearances[gender];
            OutlawAppearances appearanceSet = sets[set];

            headSprites = appearanceSet.m_heads[headId];
            bodySprites = appearanceSet.m_bodies[bodyId];
        }
    }
}
