namespace Boomtown
{
    /// <summary>
    /// Anything stored in a Database&lt;T&gt; and reached through an ID&lt;T&gt;. Database.Destroy calls
    /// Destroy on it before removing it.
    /// </summary>
    public interface IDatabaseObject
    {
        void Destroy();
    }
}
