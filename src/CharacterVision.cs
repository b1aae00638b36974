/*
 * Holds two sets of characters, one for line of sight and one for field of view, which Clear
 * empties together.
 */
using System.Collections.Generic;

namespace Boomtown
{

    public class CharacterVision
    {
        public CharacterVision()
        {

        }
        public HashSet<Character> LOS = new HashSet<Character>();
        public HashSet<Character> FOV = new HashSet<Character>();
        public void Clear()
        {
            LOS.Clear();
            FOV.Clear();
        }
    }

} // namespace Boomtown
