/*
 * Enumerates the three control point modes: free, aligned and mirrored.
 */
namespace Battlehub.SplineEditor
{
    public enum ControlPointMode
    {
        Free,
        Aligned,
        Mirrored
    }
}
