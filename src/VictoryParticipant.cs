/*
 * Draws one party member's card on the victory screen. Init, which the victory screen calls before
 * Reveal, draws the member's state from before the award: a skull and a killed marker for a
 * permanently dead member, or else the face, the xp award, an xp bar and four trait bars. Reveal
 * shows the card, applies the award through GiveXP and runs two coroutines side by side, one
 * adding trait points and one filling xp through any rank-ups. Each stat has a fill bar that holds
 * the old value and a gain bar that grows past it.
 */
using System.Collections;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    [RequireComponent(typeof(ScreenReveal))]
    public class VictoryParticipant : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TMP_Text m_name;
        [SerializeField]
        private Image m_portrait;
        [SerializeField]
        private TMPro.TMP_Text m_xp;
        [SerializeField]
        private Progressbar m_xpFill;
        [SerializeField]
        private Progressbar m_xpGain;
        
        [SerializeField]
        private Progressbar m_healthFill;
        [SerializeField]
        private Progressbar m_healthGain;
        
        [SerializeField]
        private Progressbar m_accuracyFill;
        [SerializeField]
        private Progressbar m_accuracyGain;
        
        [SerializeField]
        private Progressbar m_dexterityFill;
        [SerializeField]
        private Progressbar m_dexterityGain;

        [SerializeField]
        private Progressbar m_evasionFill;
        [SerializeField]
        private Progressbar m_evasionGain;

        [SerializeField]
        private ScreenReveal m_rankIncrease;

        [SerializeField]
        private GameObject m_traits;
        [SerializeField]
        private GameObject m_experience;
        [SerializeField]
        private GameObject m_killed;
        
        private CharacterSave m_save;
        private ScreenReveal m_reveal;
        private bool m_permadead;

        /// <summary>
        /// permadead picks the layout; Reveal reads the stored flag again and skips all gains for a
        /// dead member.
        /// </summary>
        public void Init(CharacterSave save, bool permadead = false)
        {
            m_save = save;
            m_permadead = permadead;
            m_reveal = GetComponent<ScreenReveal>();
            m_name.text = save.m_name.GetShortName();
            if (permadead)
            {
                m_portrait.sprite = save.m_appearance.m_headSprites[(int)CharacterAppearance.HeadSlot.Skull];
                m_traits.SetActive(false);
                m_experience.SetActive(false);
                m_killed.SetActive(true);
            }
            else
            {
                m_portrait.sprite = save.m_appearance.m_headSprites[(int)CharacterAppearance.HeadSlot.Face];
                m_xp.text = string.Format("<size=+20>+</size>{0:N0} xp", Game.State.MissionResults.m_xp);
                // At max rank both xp bars are pinned full at 1 of 1, and Reveal starts no xp
                // animation.
                if (save.Assess.IsMaxRank)
                {
                    m_xpFill.Max = 1;
                    m_xpFill.Value = 1;
                    m_xpFill.Refresh();
                    m_xpGain.Max = 1;
                    m_xpGain.Value = 1;
                }
                else
                {
                    // Bars measure xp within the current rank: e.g. a rank spanning 1000 to 2000
                    // xp with 1400 xp gives Max 1000 and Value 400.
                    m_xpFill.Max = save.Assess.NextLevelXP - save.Assess.CurrentLevelXP;
                    m_xpFill.Value = save.m_xp - save.Assess.CurrentLevelXP;
                    m_xpFill.Refresh();
                    m_xpGain.Max = m_xpFill.Max;
                    m_xpGain.Value = m_xpFill.Value;
                    // AnimateDelta is one percent of the bar's range, e.g. 10 for a range of 1000,
                    // and XPGain recomputes it whenever Max changes.
                    m_xpGain.AnimateDelta = Mathf.RoundToInt(m_xpGain.Max * 0.01f);
                }
                m_xpGain.Refresh();
                m_healthFill.Value = save.m_health;
                m_healthFill.Refresh();
                m_healthGain.Value = save.m_health;
                m_healthGain.Refresh();
                m_accuracyFill.Value = save.m_accuracy;
                m_accuracyFill.Refresh();
                m_accuracyGain.Value = save.m_accuracy;
                m_accuracyGain.Refresh();
                m_dexterityFill.Value = save.m_dexterity;
                m_dexterityFill.Refresh();
                m_dexterityGain.Value = save.m_dexterity;
                m_dexterityGain.Refresh();
                m_evasionFill.Value = save.m_evasion;
                m_evasionFill.Refresh();
                m_evasionGain.Value = save.m_evasion;
                m_evasionGain.Refresh();
                m_killed.SetActive(false);
            }
        }

        public void Reveal()
        {
            m_reveal.Reveal();
            if (!m_permadead)
            {
                // GiveXP updates the save and returns the trait changes; it runs before the rank
                // check below, so IsMaxRank reflects the rank after the award.
                StartCoroutine(TraitGains(m_save.GiveXP(Game.State.MissionResults.m_xp)));
                if (!m_save.Assess.IsMaxRank)
                {
                    StartCoroutine(XPGain(Game.State.MissionResults.m_xp));
                }
            }
        }

        /// <summary>
        /// Animates the gain bar through the award one rank at a time. Example with ranks starting
        /// at 1000, 2000 and 3500: Max 1000, Value 800 and award 500 give 200 available, not more
        /// than 500, so the bar fills, the rank-up banner and sound play, and after a second both
        /// bars reset to 0 over the span read at 2300 - 500 + 200 = 2000 xp, leaving 300. The next
        /// pass finds 1500 available and animates to 300.
        /// </summary>
        private IEnumerator XPGain(int xpToGain)
        {
            while (xpToGain > 0)
            {
                var availableXpInCurrentRank = m_xpGain.Max - m_xpGain.Value;
                // Equality counts as reaching the rank, so an award that lands exactly on the
                // boundary still plays the rank-up.
                if (availableXpInCurrentRank > xpToGain)
                {
                    m_xpGain.Animate(m_xpGain.Value + xpToGain);
                    xpToGain = 0;
                }
                else
                {
                    m_xpGain.Animate();
                    // Waits for the fill to finish so the banner never appears over a half-filled
                    // bar.
                    yield return new WaitWhile(() => m_xpGain.IsAnimationRun);
                    m_rankIncrease.Reveal();
                    Game.SFX.PlayNewRank();
                    yield return new WaitForSecondsRealtime(1);
                    // The save already holds the whole award, so the span is read for the xp at
                    // this rank-up, not the final rank's.
                    var reached = new CharacterSave { m_xp = m_save.m_xp - xpToGain + availableXpInCurrentRank }.Assess;
                    m_xpFill.Max = reached.NextLevelXP - reached.CurrentLevelXP;
                    m_xpFill.Value = 0;
                    m_xpFill.Refresh();
                    m_xpGain.Max = m_xpFill.Max;
                    m_xpGain.Value = 0;
                    m_xpGain.Refresh();
                    m_xpGain.AnimateDelta = Mathf.RoundToInt(m_xpGain.Max * 0.01f);
                    yield return new WaitForEndOfFrame();
                    xpToGain -= availableXpInCurrentRank;
                }
            }
        }

        /// <summary>
        /// Hands out trait points one per frame after a half-second delay, in a fixed order: all
        /// health first, then accuracy, dexterity and evasion. E.g. 2 health and 1 evasion take
        /// three frames, plus one final frame that finds nothing left.
        /// </summary>
        private IEnumerator TraitGains(TraitChanges traitChanges)
        {
            yield return new WaitForSecondsRealtime(0.5f);

            var pendingChanges = true;
            while (pendingChanges)
            {
                if (traitChanges.m_health > 0)
                {
                    m_healthGain.Value += 1;
                    m_healthGain.Refresh();
                    traitChanges.m_health -= 1;
                }
                else if (traitChanges.m_accuracy > 0)
                {
                    m_accuracyGain.Value += 1;
                    m_accuracyGain.Refresh();
                    traitChanges.m_accuracy -= 1;
                }
                else if (traitChanges.m_dexterity > 0)
                {
                    m_dexterityGain.Value += 1;
                    m_dexterityGain.Refresh();
                    traitChanges.m_dexterity -= 1;
                }
                else if (traitChanges.m_evasion > 0)
                {
                    m_evasionGain.Value += 1;
                    m_evasionGain.Refresh();
                    traitChanges.m_evasion -= 1;
                }
                else
                {
                    pendingChanges = false;
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
