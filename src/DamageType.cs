namespace Boomtown
{
    /// <summary>
    /// What dealt a hit; the stats record kills by it.
    /// </summary>
    public enum DamageType
    {
        Revolver,
        Rifle,
        Shotgun,
        Knife,
        Train,
        Programmer
    }
}
