namespace Boomtown
{
    /// <summary>
    /// Medal awarded for a mission, from none up to gold.
    /// </summary>
    public enum Medal
    {
        None,
        Bronze,
        Silver,
        Gold
    }
}
