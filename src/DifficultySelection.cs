/*
 * Runs the new-game difficulty prompt. Init fills the list once, SelectDifficulty shows the picked
 * level's icon and rule summary and enables confirm, and Confirm closes the prompt and starts a
 * game with the selected level and the permadeath flag. The permadeath toggle stays visible only
 * once the campaign-complete Steam achievement is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    public class DifficultySelection : MonoBehaviour
    {
        [SerializeField]
        private Button m_confirm;
        [SerializeField]
        private ListView m_difficultyList;
        [SerializeField]
        private Toggle m_permadeath;

        [SerializeField]
        private Text m_description;
        [SerializeField]
        private Image m_icon;

        public void Init()
        {
            // Filling only an empty list stops repeated Init calls from adding the three levels
            // again; confirm stays off until a level is picked.
            if (m_difficultyList.DataSource.Count == 0)
            {
                m_difficultyList.Add("Suspect");
                m_difficultyList.Add("Outlaw");
                m_difficultyList.Add("Most Wanted");
                m_confirm.interactable = false;
            }
            if (!SteamAchievements.IsUnlocked(SteamAchievements.COMPLETE_CAMPAIGN))
            {
                m_permadeath.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Indexes 0, 1 and 2 match the list rows in order; any other index leaves the icon and
        /// text as they were but still enables confirm.
        /// </summary>
        public void SelectDifficulty(int index, string label)
        {
            switch (index)
            {
                case 0:
                    m_icon.sprite = Frontend.Icons.Easy;
                    // The first line uses rich-text size and bold tags as a heading above the
                    // bullet lines.
                    m_description.text = 
                        "<size=40><b>Still adjusting to life in the wild west</b></size>\n" +
                        "· Friendlies have increased health\n" +
                        "· Hostiles have reduced health\n" +
                        "· Hostiles shoot at a reduced speed\n" +
                        "· Hostiles acquire targets more slowly\n" +
                        "· Hostiles take longer to notice a threat\n" +
                        "· Hostiles hesitate to post your bounty"
                        ;
                    break;
                case 1:
                    m_icon.sprite = Frontend.Icons.Normal;
                    m_description.text = 
                        "<size=40><b>Confident in the treacherous road ahead</b></size>\n" +
                        "· Friendlies have normal health\n" +
                        "· Hostiles have normal health\n" +
                        "· Hostiles shoot at a normal speed\n" +
                        "· Hostiles acquire targets normally\n" +
                        "· Hostiles notice threat normally\n" +
                        "· Hostiles post your bounty normally"
                        ;
                    break;
                case 2:
                    m_icon.sprite = Frontend.Icons.Hard;
                    m_description.text = 
                        "<size=40><b>Founding gangs is a favorite pastime</b></size>\n" +
                        "· Friendlies have normal health\n" +
                        "· Hostiles have increased health\n" +
                        "· Hostiles shoot at a faster speed\n" +
                        "· Hostiles acquire targets quickly\n" +
                        "· Hostiles immediately notice a threat\n" +
                        "· Hostiles are quick to post your bounty"
                        ;
                    break;
            }
            m_confirm.interactable = true;
        }

        public void Confirm()
        {
            Frontend.Instance.ClosePrompt();
            // The row index is cast straight to Difficulty, so the row order must line up with the
            // enum's values; the toggle's isOn is passed whether or not the toggle is visible.
            Frontend.Instance.StartGame((Difficulty)m_difficultyList.SelectedIndex, m_permadeath.isOn);
        }
    }
}
