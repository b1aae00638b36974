namespace Boomtown
{
    /// <summary>
    /// Kind of destination a player character is heading to; MarkerManager picks the marker sprite
    /// by it.
    /// </summary>
    public enum Destination
    {
        MoveTo,
        Cover
    }
}
