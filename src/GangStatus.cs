/*
 * Fills the gang panel with the current save's gang name, bounty and notoriety, and sets the
 * notoriety bar. It refreshes when enabled and when the OnGameSaveLoaded message arrives, and
 * leaves the widgets unchanged while no save is loaded.
 */
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class GangStatus : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text m_name;
        [SerializeField]
        private Text m_notoriety;
        [SerializeField]
        private Text m_bounty;
        [SerializeField]
        private Progressbar m_notorietyProgress;

        private void OnGameSaveLoaded()
        {
            SyncData();
        }

        private void OnEnable()
        {
            SyncData();
        }

        private void SyncData()
        {
            if (Game.Save == null)
            {
                return;
            }

            m_name.text = Game.Save.m_gang;
            // C0 formats the bounty as currency with no decimals in the current culture. For
            // example, 1500 becomes "$1,500" under en-US.
            m_bounty.text = string.Format("Bounty set at {0:C0}", Game.Save.m_bounty);
            m_notoriety.text = Game.Save.Assess.CurrentNotoriety.ToString();

            // At maximum notoriety there is no next bounty, so the bar is pinned full at 1 of 1.
            if(Game.Save.Assess.IsMaxNotoriety)
            {
                m_notorietyProgress.Value = 1;
                m_notorietyProgress.Max = 1;

            }
            else
            {
                // The bar shows the raw bounty against the next threshold, counted from zero. For
                // example, a bounty of 300 against 500 fills 60%.
                m_notorietyProgress.Value = Game.Save.m_bounty;
                m_notorietyProgress.Max = Game.Save.Assess.NextBounty;
            }
            m_notorietyProgress.Refresh();
        }
    }
}
