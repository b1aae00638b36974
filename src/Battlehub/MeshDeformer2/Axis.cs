/*
 * Names the three coordinate axes, X, Y and Z, as an enum.
 */
namespace Battlehub.MeshDeformer2
{
    public enum Axis
    {
        X,
        Y,
        Z,
    }
}
