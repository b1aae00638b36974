// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders the host registers by name;
// LoadScene is done at the end of the frame (unload what is not kept, build, OnLevelWasLoaded).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_name;
        readonly int m_index;

        internal Scene(string name, int index) { m_name = name; m_index = index; }

        public string name { get { return m_name; } }
        public int buildIndex { get { return m_index; } }
        public bool isLoaded { get { return m_name != null; } }
        public bool IsValid() { return m_name != null; }

        /// <summary>The live root objects of this scene (objects kept with DontDestroyOnLoad are in their own scene).</summary>
        public GameObject[] GetRootGameObjects()
        {
            // Any Scene value works here, including a default one or one kept from before a
            // reload: it returns the current roots, and isLoaded stays true for any named scene.
            // Unity throws for a scene that is not loaded.
            bool kept = m_index == -1;
            return EngineLoop.LiveObjects().Where(g => g.m_transform.m_parent == null && g.m_dontDestroyOnLoad == kept).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static Scene s_active = new Scene("", 0);
        static int s_pending = -1;
        internal static readonly Scene s_dontDestroyScene = new Scene("DontDestroyOnLoad", -1);

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host hook: registers a scene builder; its build index is the registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int i = s_scenes.FindIndex(s => s.Key == name);
            var entry = new KeyValuePair<string, Action>(name, build);
            if (i >= 0) s_scenes[i] = entry;
            else s_scenes.Add(entry);
        }

        public static int sceneCountInBuildSettings { get { return s_scenes.Count; } }

        public static Scene GetActiveScene() { return s_active; }

        public static void LoadScene(string sceneName)
        {
            int i = s_scenes.FindIndex(s => s.Key == sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            else s_pending = i;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_scenes.Count) Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
            else s_pending = sceneBuildIndex;
        }

        internal static void ProcessPending()
        {
            if (s_pending < 0) return;
            int index = s_pending;
            s_pending = -1;
            foreach (GameObject go in EngineLoop.LiveObjects())
                if (go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) EngineLoop.DestroyNow(go);
            s_active = new Scene(s_scenes[index].Key, index);
            Time.LevelLoaded();
            EngineLoop.BeginBuild();
            try { s_scenes[index].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EngineLoop.EndBuild(); }
            EngineLoop.SendLevelLoaded(index);
            var handler = sceneLoaded;
            if (handler != null) handler(s_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            s_scenes.Clear();
            s_active = new Scene("", 0);
            s_pending = -1;
            sceneLoaded = null;
        }
    }
}
