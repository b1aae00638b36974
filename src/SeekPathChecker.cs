namespace Boomtown
{
    /// <summary>
    /// A* node tags used by the game's paths.
    /// </summary>
    public static class SeekPathChecker
    {
        /// <summary>
        /// Tag numbers (0-31). Every node starts with tag 0, so Locomotive is 1 to set train tracks
        /// apart from the ground.
        /// </summary>
        public enum RequiredTags
        {
            Locomotive = 1
        }
    }
}
