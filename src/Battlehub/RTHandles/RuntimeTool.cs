/*
 * Enumerates the runtime tools: none, move, rotation, scale and view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battlehub.RTHandles
{
    public enum RuntimeTool
    {
        None,
        Move,
        Rotation,
        Scale,
        View,
    }
}
