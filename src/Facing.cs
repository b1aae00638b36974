namespace Boomtown
{
    /// <summary>
    /// Direction a character sprite faces. The values are sprite frame numbers: CharacterAnimator
    /// casts frames 0 to 3 to it.
    /// </summary>
    public enum Facing
    {
        Left = 0,
        Down = 1,
        Right = 2,
        Up = 3
    }
}
