// Stand-in for Unity's Application (UnityEngine): paths the host may set, Quit as a flag the host reads.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_persistentDataPath, s_dataPath;

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>Set by Quit(); the host stops when it sees it.</summary>
        public static bool QuitRequested { get; set; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>Default: $BOOMTOWN_DATA, else a "Boomtown" folder under the temp dir. Settable. It exists, as in Unity.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("BOOMTOWN_DATA");
                    s_persistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "Boomtown");
                    Directory.CreateDirectory(s_persistentDataPath);
                }
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; Directory.CreateDirectory(value); }
        }

        /// <summary>Default: the first folder up from the app that holds src/Resources, as its src folder. Settable.</summary>
        public static string dataPath
        {
            get
            {
                if (s_dataPath == null)
                {
                    string dir = AppContext.BaseDirectory;
                    for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources")))
                        {
                            dir = Path.Combine(d.FullName, "src");
                            break;
                        }
                    }
                    s_dataPath = dir.Replace('\\', '/').TrimEnd('/');
                }
                return s_dataPath;
            }
            set { s_dataPath = value; }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static void Quit() { QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        internal static void RaiseLog(string text, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(text, "", type);
        }
    }
}
