/*
 * Fills the detail panel for one character: name, rank, XP progress, four stat bars and up to four
 * talents, plus either a recruit block or a rename button. Init stores the save, clears the talent
 * slots and sets up the prospect or owned layout. Refresh redraws everything that comes from the
 * save, and it runs again on enable and when an OnNameChange message names the same save. SetPerks
 * needs the image, name and tip lists to be at least as long as the perks array.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    public class LineupDetails : MonoBehaviour
    {
        [SerializeField]
        private Text m_name;
        [SerializeField]
        private Text m_rank;
        [SerializeField]
        private Text m_xp;
        [SerializeField]
        private Text m_xpToNextLevel;
        [SerializeField]
        private Progressbar m_xpProgress;
        [SerializeField]
        private Progressbar m_health;
        [SerializeField]
        private Progressbar m_accuracy;
        [SerializeField]
        private Progressbar m_dexterity;
        [SerializeField]
        private Progressbar m_evasion;
        [SerializeField]
        private Text m_talents;
        [SerializeField]
        private List<Image> m_talentImages;
        [SerializeField]
        private List<Text> m_talentNames;
        [SerializeField]
        private List<MouseOverTip> m_talentTips;
        [SerializeField]
        private Button m_editName;
        [SerializeField]
        private Button m_recruit;
        [SerializeField]
        private Text m_bounty;
        [SerializeField]
        private Text m_notoriety;

        private CharacterSave m_save;

        public void Init(CharacterSave save, bool prospect)
        {
            m_save = save;

            // Exactly four slots are cleared, and this is the only place they are reset. Refresh
            // and SetPerks overwrite only as many slots as there are perks.
            for(int i = 0; i < 4; i++)
            {
                m_talentImages[i].sprite = null;
                m_talentImages[i].enabled = false;
                m_talentNames[i].text = string.Empty;
                m_talentNames[i].enabled = false;
            }
            int cost = save.m_cost;
            int minNotoriety = save.Assess.MinRecruitNotoriety;

            m_bounty.gameObject.SetActive(true);
            // The character's cost is shown as the bounty, e.g. 2500 shows "$2,500 bounty" under
            // en-US.
            m_bounty.text = string.Format("{0:C0} bounty", cost);

            // For a prospect, the bounty and notoriety turn to the highlight colour when the
            // player lacks the money or the notoriety. The recruit button's state comes from
            // IsRecruitable, not from these two checks.
            if (prospect)
            {
                m_editName.gameObject.SetActive(false);
                bool canAfford = Game.Save.m_money >= cost;
                bool hasNotoriety = Game.Save.Assess.CurrentNotoriety >= minNotoriety;
                m_bounty.color = canAfford ? Frontend.Colors.LightActiveText : Frontend.Colors.LightHighlightText;
                m_notoriety.color = hasNotoriety ? Frontend.Colors.LightActiveText : Frontend.Colors.LightHighlightText;
                m_recruit.gameObject.SetActive(true);
                m_recruit.interactable = save.IsRecruitable;
                m_notoriety.gameObject.SetActive(true);
                // For example, a minimum of 3 reads "notoriety 3+".
                m_notoriety.text = "notoriety " + save.Assess.MinRecruitNotoriety + "+";
            }
            else
            {
                m_recruit.gameObject.SetActive(false);
                m_editName.gameObject.SetActive(true);
                // Removing old listeners keeps repeated Init calls from stacking rename handlers
                // for characters shown earlier.
                m_editName.onClick.RemoveAllListeners();
                    m_editName.onClick.AddListener(() =>
                    {
                        Frontend.Instance.ShowNameChanger(save);
                    });
                m_notoriety.gameObject.SetActive(false);
            }
            Refresh();
        }

        private void OnEnable()
        {
            // If the object is enabled before any Init, m_save is null and Refresh returns without
            // touching the widgets.
            Refresh();
        }

        private void OnNameChange(CharacterSave save)
        {
            if(m_save == save)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            if(m_save == null)
            {
                return;
            }

            m_name.text = m_save.m_name.GetFullName();
            m_rank.text = m_save.Assess.CurrentRank.ToString();
            m_rank.color = m_save.Assess.RankColor;
            m_xp.text = string.Format("{0:N0}", m_save.m_xp);

            if (m_save.Assess.IsMaxRank)
            {
                m_xpToNextLevel.text = "max rank";
                m_xpProgress.Value = 1;
                m_xpProgress.Max = 1;
            }
            else
            {
                // For example, 1,200 xp with the next rank at 2,000 reads "800 xp to next rank".
                m_xpToNextLevel.text = string.Format("{0:N0} xp to next rank", m_save.Assess.NextLevelXP - m_save.m_xp);
                // The bar measures progress within the current rank. With the current rank at
                // 1,000, the next at 2,000 and 1,200 xp, it shows 200 of 1,000.
                m_xpProgress.Value = m_save.m_xp - m_save.Assess.CurrentLevelXP;
                m_xpProgress.Max = m_save.Assess.NextLevelXP - m_save.Assess.CurrentLevelXP;
            }
            m_xpProgress.Refresh();

            // Only Value is set on the stat bars. Their Max stays as it already is.
            m_health.Value = m_save.m_health;
            m_health.Refresh();
            m_accuracy.Value = m_save.m_accuracy;
            m_accuracy.Refresh();
            m_dexterity.Value = m_save.m_dexterity;
            m_dexterity.Refresh();
            m_evasion.Value = m_save.m_evasion;
            m_evasion.Refresh();
            SetPerks(m_save.m_perks);
        }

        public void SetPerks(string[] perks)
        {
            if(perks != null)
            {
                if (!m_talents.gameObject.activeInHierarchy)
                {
                    m_talents.gameObject.SetActive(true);
                }
                
                for (int i = 0; i < perks.Length; i++)
                {
                    // The first UnlockedPerks entries count as unlocked. For example, with 2
                    // unlocked of 4, slots 2 and 3 get quarter-alpha icons and the disabled text
                    // colour.
                    bool unlocked = i < m_save.Assess.UnlockedPerks;
                    // The icon is loaded by joining the folder path and the perk name, so each
                    // perk name must match a sprite's name under Resources.
                    Sprite icon = Resources.Load<Sprite>(ResourcePath.TALENT_ICONS + perks[i]);
                    m_talentImages[i].sprite = icon;
                    m_talentImages[i].enabled = true;
                    m_talentImages[i].color = unlocked ? Color.white : new Color(1, 1, 1, 0.25f);
                    m_talentNames[i].text = perks[i];
                    m_talentNames[i].color = unlocked ? Frontend.Colors.LightActiveText : Frontend.Colors.LightDisabledText;
                    m_talentNames[i].enabled = true;
                    // The same perk name is used as the key for the tip text.
                    m_talentTips[i].Set("Talent : " + perks[i], Frontend.Instance.FindPerkTip(perks[i]), icon);
                }
            }
            else
            {
                // A null perks array hides the whole talent section.
                m_talents.gameObject.SetActive(false);
            }
        }
    }
}
