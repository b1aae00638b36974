namespace Boomtown
{
    /// <summary>
    /// Paint of a train; TrainAssets holds one sprite set per colour.
    /// </summary>
    public enum TrainColor
    {
        Red
    }
}
