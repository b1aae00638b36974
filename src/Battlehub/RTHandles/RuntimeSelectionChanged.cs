/*
 * Declares a parameterless, void delegate type for selection-change notifications.
 */
using UnityEngine;

namespace Battlehub.RTHandles
{
    public delegate void RuntimeSelectionChanged();
}
