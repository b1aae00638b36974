/*
 * Distinguishes local from global pivot rotation with a two-value enum.
 */
namespace Battlehub.RTHandles
{
    public enum RuntimePivotRotation
    {
        Local,
        Global,
    }
}
