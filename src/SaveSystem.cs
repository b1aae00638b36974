/*
 * Stores each GameSave whole with BinaryFormatter, keyed only by its m_gang string. GetPath joins
 * that name with .sav inside Application.persistentDataPath, and GetSaves strips the extension
 * again, so the names it returns are exactly what LoadGame and DeleteSaveGame take.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// One binary file per gang, named after the gang, in the persistent data folder.
    /// </summary>
    public static class SaveSystem
    {
        private const string EXTENSION = ".sav";

        private static string GetPath(string gang)
        {
            return Path.Combine(Application.persistentDataPath, gang + EXTENSION);
        }

        public static void SaveGame(GameSave save)
        {
            // File.Create overwrites any earlier save of the same gang.
            using (FileStream stream = File.Create(GetPath(save.m_gang)))
            {
                new BinaryFormatter().Serialize(stream, save);
            }
        }

        public static GameSave LoadGame(string gang)
        {
            // A missing file throws from File.OpenRead, and nothing here catches it.
            using (FileStream stream = File.OpenRead(GetPath(gang)))
            {
                return (GameSave)new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// The gang names of every save.
        /// </summary>
        public static List<string> GetSaves()
        {
            return Directory.GetFiles(Application.persistentDataPath, "*" + EXTENSION)
                .Select(file => Path.GetFileNameWithoutExtension(file)).ToList();
        }

        public static void DeleteSaveGame(string gang)
        {
            // File.Delete does nothing if the file is already gone.
            File.Delete(GetPath(gang));
        }
    }
}
