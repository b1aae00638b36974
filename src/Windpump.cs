/*
 * A Usable with no added behaviour; UsableManager creates and tracks these.
 */
using UnityEngine;

namespace Boomtown
{
    public class Windpump : Usable
    {
    }
}
