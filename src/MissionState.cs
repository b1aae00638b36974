namespace Boomtown
{
    /// <summary>
    /// Progress of the running mission; a mission still Live when assessed is recorded as Timeout.
    /// </summary>
    public enum MissionState
    {
        Live,
        Complete,
        Failure,
        Timeout
    }
}
