/*
 * An LOSSource bound to a Character that is assigned in the inspector. It counts as rendering only
 * while it is visible and m_hidden is unset.
 */
using LOS;
using UnityEngine;

namespace Boomtown
{

    public class CharacterLOSSource : LOSSource
    {
        [SerializeField]
        Character m_owner;
        public bool m_hidden;
        public CharacterLOSSource()
        {
        }
        public Character Owner
        {
            get { return m_owner; }
        }
        public override bool IsRendering
        {
            get
            {
                return IsVisible && !m_hidden;
            }
        }
    }

} // namespace Boomtown
