namespace Boomtown
{
    /// <summary>
    /// Projectile a weapon fires; the weapon handler creates one only for Bullet.
    /// </summary>
    public enum ProjectileType
    {
        Bullet
    }
}
