/*
 * Plays the post-mission victory screen. TransitionIn resets every animated element, builds one
 * card per manifest agent, reveals the screen, starts the timeline and plays a triumph sting for
 * the final mission or a victory sting otherwise. The timeline raises the title, fades in time,
 * kills and deaths, shows a medal and a bounty when earned, reveals each card and then fades in
 * the continue prompt. After that any key leaves: to the end screen after the final mission, and
 * back to the frontend otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class VictoryScreen : MenuScreen
    {
        [SerializeField]
        private ScreenReveal m_reveal;
        [SerializeField]
        private RectTransform m_title;
        [SerializeField]
        private RectTransform m_stats;
        [SerializeField]
        private Image m_timeIcon;
        [SerializeField]
        private TMPro.TMP_Text m_time;
        [SerializeField]
        private TMPro.TMP_Text m_kills;
        [SerializeField]
        private TMPro.TMP_Text m_deaths;
        [SerializeField]
        private RectTransform m_medal;
        [SerializeField]
        private Image m_medalIcon;
        [SerializeField]
        private TMPro.TMP_Text m_medalLabel;
        [SerializeField]
        private TMPro.TMP_Text m_bounty;
        [SerializeField]
        private ScreenReveal m_bountyReveal;
        [SerializeField]
        private VictoryParticipant m_participantTemplate;
        [SerializeField]
        private TMPro.TMP_Text m_continue;

        private List<VictoryParticipant> m_participants;
        /// <summary>
        /// Widths the medal label box opens to for each medal; the silver value also serves as the
        /// box's fixed height.
        /// </summary>
        private const float MEDAL_LABEL_WIDTH_GOLD = 220f;
        private const float MEDAL_LABEL_WIDTH_SILVER = 256f;
        private const float MEDAL_LABEL_WIDTH_BRONZE = 290f;

        /// <summary>
        /// Set only at the very end of the timeline; until then key presses are ignored.
        /// </summary>
        private bool m_finished;

        protected override void Awake()
        {
            base.Awake();
            Game.UI.VictoryScreen = this;
            // The template stays inactive and only serves as the source that Init clones for each
            // card.
            m_participantTemplate.gameObject.SetActive(false);
        }

        public override void TransitionIn()
        {
            base.TransitionIn();
            Init();
            m_reveal.Reveal();
            StartCoroutine(Routine());
            if (Game.Mission.Data.Final)
            {
                Game.Music.PlaySting(GameMusicController.Stinger.Triumph, true);
            }
            else
            {
                Game.Music.PlaySting(GameMusicController.Stinger.Victory, true);
            }
        }

        private void Init()
        {
            // Puts the title, stats and medal box back at their start positions and hides every
            // text, so the timeline animates them in from scratch each time.
            m_title.anchoredPosition = new Vector2(0, 0);
            m_stats.anchoredPosition = new Vector2(0, 0);
            m_medal.sizeDelta = new Vector2(0, MEDAL_LABEL_WIDTH_SILVER);
            m_time.alpha = 0;
            m_kills.alpha = 0;
            m_deaths.alpha = 0;
            m_timeIcon.canvasRenderer.SetAlpha(0);
            m_medalIcon.canvasRenderer.SetAlpha(0);
            m_medalLabel.alpha = 0;
            m_bounty.alpha = 0;
            m_continue.alpha = 0;

            m_participants = new List<VictoryParticipant>();
            var manifest = Frontend.Manifest;
            for (int i = 0; i < manifest.m_agents.Count; ++i)
            {
                // Each agent is looked up by id among active characters first; failing that, among
                // inactive saves, and then it is shown as permanently dead. An agent found in
                // neither gets no card.
                var save = Game.Save.m_characters.Find(cs => cs.m_id == manifest.m_agents[i].m_id);
                if (save != null)
                {
                    // Clones go under the template's parent, so they are laid out beside it in
                    // manifest order.
                    var member = Instantiate(m_participantTemplate, m_participantTemplate.transform.parent);
                    member.Init(save, false);
                    member.gameObject.SetActive(true);
                    m_participants.Add(member);
                }
                else
                {
                    var tombstone = Game.Save.m_inactive.Find(cs => cs.m_id == manifest.m_agents[i].m_id);
                    if (tombstone != null)
                    {
                        var member = Instantiate(m_participantTemplate, m_participantTemplate.transform.parent);
                        member.Init(tombstone, true);
                        member.gameObject.SetActive(true);
                        m_participants.Add(member);
                    }
                }
            }
        }

        private IEnumerator Routine()
        {
            var results = Game.State.MissionResults;

            // Waits use WaitForSecondsRealtime, so the pauses keep their length whatever
            // Time.timeScale is.
            yield return new WaitForSecondsRealtime(1);

            yield return Timer.Set(this, 0.5f, (progress) =>
            {
                m_title.anchoredPosition = new Vector2(0, Smooth.Lerp(0, 400, progress));
            });

            yield return new WaitForSecondsRealtime(0.5f);

            m_time.text = TimeManager.ConvertTimeToString(results.m_time);
            // The callbacks use progress as an alpha and lerp factor, so it is expected to run
            // from 0 to 1.
            yield return Timer.Set(this, 0.125f, (progress) =>
            {
                m_time.alpha = progress;
                m_timeIcon.canvasRenderer.SetAlpha(progress);
            });

            m_kills.text = results.m_kills + " Kills";
            yield return Timer.Set(this, 0.125f, (progress) =>
            {
                m_kills.alpha = progress;
            });

            m_deaths.text = results.m_deaths + " Deaths";
            yield return Timer.Set(this, 0.125f, (progress) =>
            {
                m_deaths.alpha = progress;
            });

            // The whole medal block is skipped for Medal.None; color and icon are set only when a
            // Frontend instance exists, while the label text is always set.
            if (results.m_medal != Medal.None)
            {
                if (Frontend.Instance != null)
                {
                    m_medalLabel.color = Frontend.MedalToColor(results.m_medal);
                    m_medalIcon.sprite = Frontend.GetMedalIcon(results.m_medal);
                }
                m_medalLabel.text = results.m_medal.ToString();
                yield return new WaitForSecondsRealtime(0.25f);

                yield return Timer.Set(this, 0.25f, (progress) =>
                {
                    // Stats slide 160 units to the right before the medal icon appears.
                    m_stats.anchoredPosition = new Vector2(Smooth.Lerp(0, 160, progress), 0);
                });

                yield return new WaitForSecondsRealtime(0.5f);
                Game.SFX.PlayMedal();
                yield return Timer.Set(this, 0.25f, (progress) =>
                {
                    m_medalIcon.canvasRenderer.SetAlpha(progress);
                    // The icon shrinks from three times its size to normal as it fades in.
                    var scale = Mathf.Lerp(3, 1, progress);
                    m_medalIcon.transform.localScale = new Vector3(scale, scale, 1);
                }, false);

                var labelWidth = 0f;
                // Any medal value other than the three listed leaves the width at 0, so the label
                // box does not open.
                switch (results.m_medal)
                {
                    case Medal.Gold:
                        labelWidth = MEDAL_LABEL_WIDTH_GOLD;
                        break;
                    case Medal.Silver:
                        labelWidth = MEDAL_LABEL_WIDTH_SILVER;
                        break;
                    case Medal.Bronze:
                        labelWidth = MEDAL_LABEL_WIDTH_BRONZE;
                        break;
                }
                m_medalLabel.alpha = 1;
                yield return Timer.Set(this, 0.375f, (progress) =>
                {
                    m_medal.sizeDelta = new Vector2(Smooth.Lerp(0, labelWidth, progress), MEDAL_LABEL_WIDTH_SILVER);
                });
            }

            if (results.m_bounty > 0)
            {
                yield return new WaitForSecondsRealtime(1f);
                // C0 formats currency with no decimals in the current culture, e.g. 1500 as $1,500
                // under en-US.
                m_bounty.text = string.Format("Gained {0:C0} in Bounty", results.m_bounty);
                yield return Timer.Set(this, 0.25f, (progress) => 
                {
                    m_bounty.alpha = progress;
                });
                // This is not yielded, so the swap to the total bounty runs alongside the rest of
                // the timeline while the cards start revealing.
                StartCoroutine(ShowTotalBounty());
            }

            yield return new WaitForSecondsRealtime(1);
            
            // Cards are revealed 0.125 s apart, and each card's own gain coroutines keep running
            // after the loop moves on.
            foreach (var participant in m_participants)
            {
                participant.Reveal();
                Game.SFX.PlaySlide();
                yield return new WaitForSecondsRealtime(0.125f);
            }

            yield return new WaitForSecondsRealtime(1);

            yield return Timer.Set(this, 0.25f, (progress) =>
            {
                m_continue.alpha = progress;
            });

            m_finished = true;
        }

        private IEnumerator ShowTotalBounty()
        {
            // Leaves the gained amount visible for 2.5 s, hides it, then reveals the same line
            // rewritten with the save's total bounty.
            yield return new WaitForSecondsRealtime(2.5f);
            yield return StartCoroutine(m_bountyReveal.HideRoutine());
            yield return new WaitForSecondsRealtime(0.125f);
            m_bounty.text = string.Format("Total Bounty at {0:C0}", Game.Save.m_bounty);
            yield return StartCoroutine(m_bountyReveal.RevealRoutine());
        }

        private void Update()
        {
            // Input.anyKeyDown is true on the frame any key or mouse button goes down.
            if (m_finished && Input.anyKeyDown)
            {
                if (Game.Mission.Data.Final)
                {
                    Game.UI.EndScreen.TransitionIn();
                    // Deactivating this object after the end screen takes over also stops this
                    // Update.
                    this.gameObject.SetActive(false);
                }
                else
                {
                    Game.Instance.ReturnToFrontend();
                }
            }
        }
    }
}
