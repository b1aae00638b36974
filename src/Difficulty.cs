namespace Boomtown
{
    /// <summary>
    /// Campaign difficulty. The order matters: DifficultySelection casts the list index to it.
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard
    }
}
