namespace Boomtown
{
    /// <summary>
    /// A screen size offered in the options.
    /// </summary>
    public struct GameResolution
    {
        public int width;
        public int height;
    }
}
