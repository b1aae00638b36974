/*
 * Fills one roster card from a CharacterSave: portrait, full name, rank and its color, xp left to
 * the next rank, mission count, four trait bars and up to four talent icons. Set stores the save
 * and redraws at once. OnEnable redraws again, so a card that is reactivated picks up later
 * changes to the same save. Until Set has been called, Refresh leaves the card as it was.
 */
using System.Collections.Generic;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class CharacterInfo : MonoBehaviour
    {
        [SerializeField]
        private Image m_avatar;
        [SerializeField]
        private List<Image> m_perks;
        [SerializeField]
        private TMPro.TMP_Text m_name;
        [SerializeField]
        private Text m_rank;
        [SerializeField]
        private Text m_xpToNextLevel;
        [SerializeField]
        private Text m_missionCount;
        [SerializeField]
        private Progressbar m_health;
        [SerializeField]
        private Progressbar m_accuracy;
        [SerializeField]
        private Progressbar m_dexterity;
        [SerializeField]
        private Progressbar m_evasion;
        [SerializeField]
        private Toggle m_toggle;

        private CharacterSave m_save;

        public CharacterSave Save
        {
            get { return m_save; }
        }

        /// <summary>
        /// Clearing the toggle after the redraw means a reused card always starts unselected.
        /// </summary>
        public void Set(CharacterSave save)
        {
            m_save = save;
            Refresh();
            m_toggle.isOn = false;
        }

        /// <summary>
        /// Works through a fixed four slots; m_save must be set before any slot can be shown,
        /// because the unlocked count is read from it.
        /// </summary>
        public void SetPerks(string[] perks)
        {
            for (int i = 0; i < 4; ++i)
            {
                // A slot shows only when the array has an entry for it and its index is below the
                // unlocked count; e.g. three perks with two unlocked shows slots 0 and 1 and hides
                // 2 and 3.
                if (m_perks != null && perks != null && perks.Length > i && i < m_save.Assess.UnlockedPerks)
                {
                    var path = ResourcePath.TALENT_ICONS + perks[i];
                    var icon = Resources.Load<Sprite>(path);
                    m_perks[i].sprite = icon;
                    m_perks[i].enabled = true;

                    // The tooltip component is added the first time a slot is filled and reused
                    // afterwards, so repeated refreshes do not stack tips on one icon.
                    var tip = m_perks[i].GetComponent<MouseOverTip>();
                    if (tip == null)
                    {
                        tip = m_perks[i].gameObject.AddComponent<MouseOverTip>();
                    }
                    tip.Set("Talent : " + perks[i], Frontend.Instance.FindPerkTip(perks[i]), icon);
                }
                else
                {
                    m_perks[i].enabled = false;
                }
            }
        }

        private void OnEnable()
        {
            Refresh();
        }

        /// <summary>
        /// Reacts only when the renamed save is the one this card is showing.
        /// </summary>
        private void OnNameChange(CharacterSave save)
        {
            if (m_save == save)
            {
                m_name.text = m_save.m_name.GetFullName();
            }
        }

        private void Refresh()
        {
            if (m_save != null)
            {
                m_avatar.sprite = m_save.m_appearance.m_headSprites[(int)CharacterAppearance.HeadSlot.Face];
                m_name.text = m_save.m_name.GetFullName();
                m_rank.text = m_save.Assess.CurrentRank.ToString();
                m_rank.color = m_save.Assess.RankColor;
                if (m_save.Assess.IsMaxRank)
                {
                    m_xpToNextLevel.text = string.Empty;
                }
                else
                {
                    // N0 adds group separators and drops decimals, e.g. NextLevelXP 3000 and m_xp
                    // 1750 give "1,250 xp to next rank" in an English culture.
                    m_xpToNextLevel.text = string.Format("{0:N0} xp to next rank", m_save.Assess.NextLevelXP - m_save.m_xp);
                }
                m_health.Value = m_save.m_health;
                m_health.Refresh();
                m_accuracy.Value = m_save.m_accuracy;
                m_accuracy.Refresh();
                m_dexterity.Value = m_save.m_dexterity;
                m_dexterity.Refresh();
                m_evasion.Value = m_save.m_evasion;
                m_evasion.Refresh();
                m_missionCount.text = "Missions: " + m_save.m_missions;
                SetPerks(m_save.m_perks);
            }
        }
    }
}
