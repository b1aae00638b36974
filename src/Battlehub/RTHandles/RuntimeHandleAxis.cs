/*
 * Enumerates handle axes: none, single axes, axis planes, screen and free.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battlehub.RTHandles
{
    public enum RuntimeHandleAxis
    {
        None,
        X,
        Y,
        Z,
        XY,
        XZ,
        YZ,
        Screen,

        Free
    }
}
