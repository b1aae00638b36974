namespace Boomtown
{
    /// <summary>
    /// Impact and muzzle effects that the weapon handler spawns.
    /// </summary>
    public enum EffectType
    {
        Gunshot,
        Sparks,
        Glass,
        Blood
    }
}
