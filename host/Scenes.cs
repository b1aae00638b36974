using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>The scenes that Unity would load from its editor files, registered by name.</summary>
    public static class Scenes
    {
        public const string Frontend = "Frontend";

        public static void Register()
        {
            Prefabs.Register();
            SceneManager.RegisterScene(Frontend, FrontendScene.Build);
            foreach (string town in TownScene.Towns) {
                string name = town;
                SceneManager.RegisterScene(name, () => TownScene.Build(name));
            }
        }
    }
}
