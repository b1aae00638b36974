namespace Boomtown
{
    /// <summary>
    /// Message names sent to every scene object with Game.Broadcast.
    /// </summary>
    public static class Messages
    {
        public const string OnResolutionChange = "OnResolutionChange";
    }
}
