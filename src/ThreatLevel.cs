namespace Boomtown
{
    /// <summary>
    /// How much a character fears another. Ordered from least to most: callers compare levels with
    /// &lt; and &gt;=, and Fatal is the maximum.
    /// </summary>
    public enum ThreatLevel
    {
        None,
        Curious,
        Suspicious,
        Alerted,
        Dangerous,
        Combat,
        Fatal
    }
}
