/*
 * Subclasses Text without adding or overriding any member.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
    public class ObjectiveSubtext : Text {
    }

} // Boomtown namespace
