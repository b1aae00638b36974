/*
 * ScriptableObject asset holding one character profile's base stats. The Range attributes bound
 * draw speed to 0.5–2 and evasiveness and accuracy to 0–100 in the inspector only, not for values
 * set from code.
 */
using System;
using UnityEngine;

namespace Boomtown
{

    [Serializable]
    public class Profile : ScriptableObject
    {
        public Occupation      m_occupation;
        public Character.Gender m_gender;
        public int             m_health;
        public int             m_money;
        public float           m_walkSpeed;
        public float           m_runSpeed;
        [Range( 0.5f, 2 )]
        public float           m_drawSpeed;
        [Range( 0, 100 )]
        public int             m_evasiveness;
        [Range( 0, 100 )]
        public int             m_accuracy;
    }

} // namespace Boomtown
