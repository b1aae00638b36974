namespace Boomtown
{
    /// <summary>
    /// Kinds of map zone; ZoneManager.Init makes one zone per value.
    /// </summary>
    public enum ZoneType
    {
        Depot
    }
}
