namespace Boomtown
{
    /// <summary>
    /// Axes that ScreenReveal scales. None, the default, scales nothing.
    /// </summary>
    public enum RevealAxis
    {
        None,
        Vertical,
        Horizontal,
        Both
    }
}
