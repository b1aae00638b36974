/*
 * Asset holding a list of perk names paired with tip text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    [Serializable]
    public class PerkTips : ScriptableObject
    {
        public List<PerkTip> m_tips;
    }

    [Serializable]
    public class PerkTip
    {
        public string m_name;
        public string m_tip;
    }
}
