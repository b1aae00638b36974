using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Stores an object with BinaryFormatter as a Resources file, "<path>.bytes", which Unity
    /// loads as a TextAsset.
    /// </summary>
    public static class BinarySerializer
    {
        private const string EXTENSION = ".bytes";

        /// <summary>
        /// Returns null when no file exists at the path.
        /// </summary>
        public static object Load(string resourcePath)
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            if (asset == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream(asset.bytes))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes under the project's Resources folder, so only works where that folder exists
        /// (the editor).
        /// </summary>
        public static void Save(object obj, string resourcePath)
        {
            string path = Application.dataPath + "/Resources/" + resourcePath + EXTENSION;
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            using (FileStream stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, obj);
            }
        }
    }
}
