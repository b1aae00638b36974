/*
 * On each LateUpdate, copies Game.CharacterVisibility's verdict for the Character on the same
 * GameObject into that Character's Visible flag.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class CharacterLOSHider : MonoBehaviour
    {
        Character m_owner;
        public CharacterLOSHider()
        {
        }

        void Awake()
        {
            m_owner = GetComponent<Character>();
        }

        void LateUpdate()
        {
            m_owner.Visible = Game.CharacterVisibility.AmIVisible(m_owner);
        }
    }

}
