/*
 * Collects the asset path strings for items, missions, characters, weapons, profiles, graphics and
 * sounds, so every loader uses the same spelling.
 */
using UnityEngine;

namespace Boomtown
{
    public static class ResourcePath
    {
        public static readonly string ITEMS = "Data/Items";
        public static readonly string USABLES = "Data/Usables/UsablePrefabs";
        public static readonly string MISSIONS = "Data/Missions";
        public static readonly string CHARACTERS = "Prefabs/Characters/Character";
        public static readonly string WEAPONS = "Prefabs/Combat/Weapons";
        public static readonly string OBJECTS = "Prefabs/Objects";
        public static readonly string PROFILES = "Data/Profiles";
        public static readonly string APPEARANCE_CACHE = "Appearances/Cache";
        public static readonly string CHARACTER_GRAPHICS = "Graphics/Characters";
        /// <summary>
        /// VOICES and TALENT_ICONS end with a slash, so a file name can be appended directly; the
        /// other paths do not.
        /// </summary>
        public static readonly string VOICES = "Sounds/Voices/";
        public static readonly string PERK_TIPS = "Data/Perks/Tips";
        public static readonly string TALENT_ICONS = "Graphics/Icons/Talents/";
    }
}
