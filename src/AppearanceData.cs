/*
 * Builds and stores a cache of Resources paths to character spritesheets, so the runtime can load
 * sprites without scanning folders. Create runs GenerateCache and saves the result with
 * BinarySerializer to ResourcePath.APPEARANCE_CACHE, and Load reads it back. GenerateCache walks
 * every Occupation and collects the .png files in its Heads and Bodies folders as extension-less
 * paths, taking head height and the on-top flag from the static lookups. Outlaw is handled per
 * gender and then per subfolder (set), and its values come from a meta text asset instead. Folder
 * scanning goes through Application.dataPath, so generation needs the project's Resources folders
 * on disk.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Boomtown
{
    [System.Serializable]
    public class AppearanceData
    {
        /// <summary>
        /// One entry per occupation; it keeps path strings rather than sprites so it can be
        /// binary-serialized.
        /// </summary>
        [System.Serializable]
        public class OccupationAppearancesCache
        {
            public Occupation m_occupation;
            public List<string> m_heads = new List<string>();
            public List<string> m_bodies = new List<string>();
            public float m_headHeight;
            public bool m_headStaysOnTop;
        }

        /// <summary>
        /// One entry per outlaw gender and set folder; m_set holds the folder name.
        /// </summary>
        [System.Serializable]
        public class OutlawAppearancesCache : OccupationAppearancesCache
        {
            public Character.Gender m_gender;
            public string m_set;
        }

        /// <summary>
        /// GenerateCache indexes this for every occupation except Outlaw and None, so an occupation
        /// without an entry throws KeyNotFoundException during generation.
        /// </summary>
        public static readonly Dictionary<Occupation, float> HeadHeightLookup = new Dictionary<Occupation, float>()
        {
            { Occupation.Banker, 0.64f },
            { Occupation.Bartender, 0.74f },
            { Occupation.Farmer, 0.675f },
            { Occupation.Madame, 0.5f },
            { Occupation.Marshal, 0.8f },
            { Occupation.Miner, 0.6f },
            { Occupation.Posse, 0.675f },
            { Occupation.Sheriff, 0.555f },
            { Occupation.Deputy, 0.675f },
            { Occupation.Priest, 0.74f },
            { Occupation.Apothecary, 0.8f },
            { Occupation.Merchant, 0.8f },
            { Occupation.Heir, 0.76f },
        };

        public static readonly List<Occupation> HeadStaysOnTopLookup = new List<Occupation>()
        {
            Occupation.Sheriff,
        };

        /// <summary>
        /// Mixed list of base and outlaw entries; AppearanceGenerator.Init tells them apart by
        /// runtime type.
        /// </summary>
        public List<OccupationAppearancesCache> m_appearances = new List<OccupationAppearancesCache>();
        

        public static AppearanceData Load()
        {
            // The `as` cast gives null if the saved object is not an AppearanceData.
            return BinarySerializer.Load(ResourcePath.APPEARANCE_CACHE) as AppearanceData;
        }

        public static void Create()
        {
            AppearanceData data = new AppearanceData();
            data.GenerateCache();

            BinarySerializer.Save(data, ResourcePath.APPEARANCE_CACHE);
        }

        public void GenerateCache()
        {
            // Outlaw is expanded into two gender passes and None is skipped, so neither needs a
            // HeadHeightLookup entry.
            foreach (Occupation occupation in System.Enum.GetValues(typeof(Occupation)))
            {
                if (occupation == Occupation.Outlaw)
                {
                    GenerateOutlawCache(Character.Gender.Male);
                    GenerateOutlawCache(Character.Gender.Female);
                    continue;
                }
                else if (occupation == Occupation.None)
                {
                    continue;
                }

                string name = occupation.ToString();

                // A path relative to Resources, for example CHARACTER_GRAPHICS + "/Banker/Heads/"
                // for Banker.
                string headsPath = ResourcePath.CHARACTER_GRAPHICS + "/" + name + "/Heads/";
                string bodiesPath = ResourcePath.CHARACTER_GRAPHICS + "/" + name + "/Bodies/";

                OccupationAppearancesCache cache = new OccupationAppearancesCache();
                cache.m_occupation = occupation;
                cache.m_heads = LoadEverySpritesheetAtPath(headsPath);
                cache.m_bodies = LoadEverySpritesheetAtPath(bodiesPath);
                cache.m_headHeight = HeadHeightLookup[occupation];
                cache.m_headStaysOnTop = HeadStaysOnTopLookup.Contains(occupation);

                m_appearances.Add(cache);
            }
        }

        public void GenerateOutlawCache(Character.Gender gender)
        {
            // The gender enum's name is used as the folder name.
            string rootPath = ResourcePath.CHARACTER_GRAPHICS + "/Outlaw/" + gender + "/";

            string resourcesPath = Application.dataPath + "/Resources/";
            // GetDirectories needs a real file system path, so the Resources root is prefixed here
            // and removed again below. AppearanceGenerator numbers sets in this enumeration order,
            // so adding or renaming set folders can shift the set index saved in Appearance.m_set.
            string[] directories = Directory.GetDirectories(resourcesPath + rootPath);

            for (int index = 0; index < directories.Length; index++)
            {
                string path = directories[index];

                // Turns resourcesPath + rootPath + "A" back into rootPath + "A" so the path works
                // with Resources.Load, and the line further down strips rootPath to leave the set
                // name "A".
                string pathNoResourceRoot = path.Remove(0, resourcesPath.Length);

                string headsPath = pathNoResourceRoot + "/Heads/";
                string bodiesPath = pathNoResourceRoot + "/Bodies/";

                OutlawAppearancesCache cache = new OutlawAppearancesCache();
                cache.m_occupation = Occupation.Outlaw;
                cache.m_set = pathNoResourceRoot.Remove(0, rootPath.Length);
                cache.m_gender = gender;
                cache.m_heads = LoadEverySpritesheetAtPath(headsPath);
                cache.m_bodies = LoadEverySpritesheetAtPath(bodiesPath);

                // Each set folder needs a meta asset holding its head height and on-top flag.
                LoadMeta(pathNoResourceRoot + "/meta", cache);

                m_appearances.Add(cache);
            }
        }

        /// <summary>
        /// Returns paths without extension because Resources.Load takes extension-less paths.
        /// </summary>
        public List<string> LoadEverySpritesheetAtPath(string path)
        {
            List<string> spritesheets = new List<string>();
            string[] files = Directory.GetFiles(Application.dataPath + "/Resources/" + path);

            for (int index = 0; index < files.Length; index++)
            {
                string fileName = files[index];
                // Only .png files count; anything else, such as Unity's .meta files, is skipped.
                if (Path.GetExtension(fileName) != ".png")
                {
                    continue;
                }

                // If no '/' is found, the entry falls back to the folder path alone.
                int lastDirectoryIndex = fileName.LastIndexOf("/");

                string string_path = path;

                if (lastDirectoryIndex > 0 && fileName.Length > 4)
                {
                    ++lastDirectoryIndex;
                    // For "…/Heads/head_03.png", the index moves past the last slash and the
                    // length drops the 4 characters of ".png", giving path + "head_03".
                    string_path += fileName.Substring(lastDirectoryIndex, fileName.Length - lastDirectoryIndex - 4);
                    
                    Debug.Log("Created cache of " + string_path);
                }
                
                spritesheets.Add(string_path);
            }

            return spritesheets;
        }

        public void LoadMeta(string path, OutlawAppearancesCache cache)
        {
            TextAsset text = Resources.Load(path) as TextAsset;
            string[] metadata = text.text.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);
            
            cache.m_headHeight = float.Parse(metadata[0]);
            cache.m_headStaysOnTop = bool.Parse(metadata[1]);          
        }
    }
}
