/*
 * Exposes a read-only float Duration and a read-write float T.
 */
using UnityEngine;

namespace Battlehub.Utils
{
    public interface IAnimationInfo
    {
        float Duration
        {
            get;
        }

        float T
        {
            get;
            set;
        }
    }
}
