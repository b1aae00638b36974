/*
 * Declares an interface whose implementers provide a single parameterless Draw method.
 */
using UnityEngine;

namespace Battlehub.RTHandles
{
    public interface IGL
    {
        void Draw();
    }
}
