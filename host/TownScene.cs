namespace Host
{
    /// <summary>A town's scene: Game, the HUD, spawns, buildings and the manifest's mission.</summary>
    public static class TownScene
    {
        public static readonly string[] Towns = new string[0];

        public static void Build(string town)
        {
        }
    }
}
