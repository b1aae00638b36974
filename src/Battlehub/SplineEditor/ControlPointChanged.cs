/*
 * Declares a delegate that receives the index of a changed control point.
 */
using UnityEngine;

namespace Battlehub.SplineEditor
{
    public delegate void ControlPointChanged(int pointIndex);
}
