namespace Boomtown
{
    /// <summary>
    /// The map's statistics screen; WorldScreen shows and hides it with TransitionIn and
    /// TransitionOut.
    /// </summary>
    public class StatsScreen : MenuScreen
    {
    }
}
