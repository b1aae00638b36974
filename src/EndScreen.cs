/*
 * Runs the end-of-game credits screen. TransitionIn builds a lineup card for each agent in the
 * frontend manifest, then starts a timed reveal: the screen, the title, the gang name, then each
 * outlaw's tag, missions and kills in turn. When the reveal ends, the cards become hoverable and
 * the victims roll starts scrolling. Hovering a card replaces whatever info routine is running
 * with a cycle of that outlaw's stats. Escape, or the roll scrolling past its own height, fades to
 * black and returns to the frontend. All timing uses unscaled or realtime clocks, so a paused time
 * scale does not stall the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Boomtown
{
    public class EndScreen : MonoBehaviour
    {
        [SerializeField] private ScreenReveal m_reveal;
        /// <summary>
        /// One slot per manifest agent, by index; Init needs at least as many slots as agents.
        /// </summary>
        [SerializeField] private List<RectTransform> m_memberSlots = new List<RectTransform>();
        [SerializeField] private LineupAnimator m_outlawTemplate;
        [SerializeField] private TMP_Text m_gangName;
        [SerializeField] private ScreenReveal m_gangNameReveal;
        [SerializeField] private ScreenReveal m_theReveal;
        [SerializeField] private TMP_Text m_info;
        [SerializeField] private TMP_Text m_victims;
        [SerializeField] private Image m_black;
        /// <summary>
        /// Set once the intro reveal has finished; until then Escape and scrolling are ignored.
        /// </summary>
        private bool m_skippable;
        /// <summary>
        /// Latches the fade-out so it starts only once and the screen stops reacting afterwards.
        /// </summary>
        private bool m_finished;
        /// <summary>
        /// Preferred height of the victims text, measured after the intro; the roll stops once its
        /// y position passes this value.
        /// </summary>
        private float m_victimsHeight;
        private List<LineupAnimator> m_outlaws = new List<LineupAnimator>();
        private Coroutine m_infoRoutine;

        private void Awake()
        {
            Game.UI.EndScreen = this;
        }
        /// <summary>
        /// Init must run before Routine, because the routine walks the outlaw list that Init fills.
        /// </summary>
        public void TransitionIn()
        {
            Init();
            StartCoroutine(Routine());
            Game.Music.PlaySting(GameMusicController.Stinger.End, true, 1f);
            Game.Save.Save();
        }
        private void Init()
        {
            // Frontend.Manifest is the manifest CreateManifest in WorldScreen writes when a
            // mission is chosen.
            Manifest manifest = Frontend.Manifest;
            // init outlaws
            for (int i = 0; i < manifest.m_agents.Count; i++) {
                // Looks in the active characters first, then the inactive ones, so agents who left
                // the gang still get a card.
                CharacterSave characterSave = Game.Save.m_characters.Find((cs) => cs.m_id == manifest.m_agents[i].m_id)
                    ?? Game.Save.m_inactive.Find((cs) => cs.m_id == manifest.m_agents[i].m_id);
                LineupAnimator lineupAnimator = Instantiate(m_outlawTemplate, m_memberSlots[i]);
                lineupAnimator.transform.localPosition = Vector3.zero;
                lineupAnimator.Init(characterSave);
                lineupAnimator.Enable();
                lineupAnimator.gameObject.SetActive(true);
                lineupAnimator.OnHighlight += HandleOutlawHighlight;
                m_outlaws.Add(lineupAnimator);
            }
            // The template is only a source for clones, so it is hidden once every card has been
            // made.
            m_outlawTemplate.gameObject.SetActive(false);
            // setup
            m_gangName.text = Game.Save.m_gang;
            m_info.alpha = 0f;
            m_victims.text = BuildVictimsText();
        }
        private IEnumerator Routine()
        {
            // Each wait below is in real time, so the sequence is roughly 0.5 s, 0.5 s, 1.5 s,
            // then about 3 s for each outlaw (0.5 in, 2 hold, 0.5 out), then 0.5 s.
            yield return StartCoroutine(m_reveal.RevealRoutine());
            yield return new WaitForSecondsRealtime(0.5f);
            m_theReveal.Reveal();
            yield return new WaitForSecondsRealtime(0.5f);
            m_gangNameReveal.Reveal();
            yield return new WaitForSecondsRealtime(1.5f);
            foreach (LineupAnimator outlaw in m_outlaws) {
                yield return StartCoroutine(RevealOutlaw(outlaw));
            }
            yield return new WaitForSecondsRealtime(0.5f);
            // enable outlaw interacts
            foreach (LineupAnimator outlaw in m_outlaws) {
                // Cards are made non-interactable while they are revealed, and hovering only
                // becomes possible from here.
                outlaw.GetComponent<Button>().interactable = true;
            }
            // enable skip
            m_info.fontStyle = FontStyles.SmallCaps;
            m_skippable = true;
            // get height
            m_victimsHeight = m_victims.preferredHeight;
        }
        private IEnumerator RevealOutlaw(LineupAnimator outlaw)
        {
            // show info
            m_info.text = BuildOutlawRevealInfo(outlaw.Save);
            // reveal outlaw
            outlaw.GetComponent<ScreenReveal>().Reveal();
            // Blocks hover on this card while its reveal plays.
            outlaw.GetComponent<Button>().interactable = false;
            // fade in info
            yield return Timer.Set(this, 0.5f, (progress) => { m_info.alpha = progress; });
            // Sets the end value explicitly, so the text ends fully opaque whatever the last
            // progress value was.
            m_info.alpha = 1f;
            // wait
            yield return new WaitForSecondsRealtime(2f);
            // fade out info
            yield return Timer.Set(this, 0.5f, (progress) => { m_info.alpha = 1f - progress; });
            m_info.alpha = 0f;
        }
        private string BuildOutlawRevealInfo(CharacterSave save)
        {
            return save.m_tag + "\n" + save.m_missions + " missions\n" + save.m_stats.m_kills + " kills";
        }
        /// <summary>
        /// StopAllCoroutines stops every routine on this behaviour, so a new hover cuts off the
        /// previous stat cycle or fade before starting its own.
        /// </summary>
        private void HandleOutlawHighlight(LineupAnimator animator, bool value)
        {
            if (m_finished) return;
            StopAllCoroutines();
            if (value) {
                Game.SFX.PlayTick();
                m_infoRoutine = StartCoroutine(RevealOutlawInfo(animator));
            }
            else {
                // Unhovering fades from the current alpha instead of popping, so it works mid-fade
                // too.
                m_infoRoutine = StartCoroutine(HideInfo());
            }
        }
        private IEnumerator RevealOutlawInfo(LineupAnimator outlaw)
        {
            // reveal name
            string info = outlaw.Save.m_name.GetFullName();
            yield return StartCoroutine(RevealInfo(info));
            // favorite gun
            info = "Favorite Gun\n";
            // Ties go to the earlier weapon in the order revolver, shotgun, rifle. For example,
            // revolver 5, shotgun 5, rifle 3 gives Revolver, and revolver 2, shotgun 4, rifle 4
            // gives Shotgun.
            if (outlaw.Save.m_stats.m_revolverKills >= outlaw.Save.m_stats.m_shotgunKills) {
                if (outlaw.Save.m_stats.m_revolverKills >= outlaw.Save.m_stats.m_rifleKills) {
                    info += "<size=+32>Revolver</size>";
                }
                else {
                    info += "<size=+32>Rifle</size>";
                }
            }
            else if (outlaw.Save.m_stats.m_shotgunKills >= outlaw.Save.m_stats.m_rifleKills) {
                info += "<size=+32>Shotgun</size>";
            }
            else {
                info += "<size=+32>Rifle</size>";
            }
            yield return StartCoroutine(RevealInfo(info));
            // killing spree
            info = "Longest Spree\n<size=+32>" + outlaw.Save.m_stats.m_killSpree + " kills</size>";
            yield return StartCoroutine(RevealInfo(info));
            // accuracy
            float accuracy = (float)outlaw.Save.m_stats.m_bulletsLanded / Math.Max(1, outlaw.Save.m_stats.m_bulletsFired);
            info = "Shooting Accuracy\n<size=+32>" + accuracy.ToString("0%") + "</size>";
            yield return StartCoroutine(RevealInfo(info));
            // damage dealt
            info = "Damage Dealt\n<size=+32>" + outlaw.Save.m_stats.m_damageDealt.ToString("N0") + "</size>";
            yield return StartCoroutine(RevealInfo(info));
            // damage received
            info = "Damage Received\n<size=+32>" + outlaw.Save.m_stats.m_damageReceived.ToString("N0") + "</size>";
            yield return StartCoroutine(RevealInfo(info));
            // damage evaded
            info = "Damage Evaded\n<size=+32>" + outlaw.Save.m_stats.m_damageEvaded.ToString("N0") + "</size>";
            yield return StartCoroutine(RevealInfo(info));
            // solo kills
            info = "Solo Kills\n<size=+32>" + outlaw.Save.m_stats.m_soloKills.ToString("N0") + "</size>";
            yield return StartCoroutine(RevealInfo(info));
            // assists
            info = "Assists\n<size=+32>" + outlaw.Save.m_stats.m_assists.ToString("N0") + "</size>";
            yield return StartCoroutine(RevealInfo(info));
            // hide
            info = outlaw.Save.m_name.GetFullName();
            m_info.alpha = 0f;
            m_info.text = info;
            yield return Timer.Set(this, 0.5f, (progress) => { m_info.alpha = progress; });
            m_info.alpha = 1f;
        }
        /// <summary>
        /// Each stat card takes 3 s: a 0.5 s fade in, a 2 s hold and a 0.5 s fade out. The alpha is
        /// snapped at each end.
        /// </summary>
        private IEnumerator RevealInfo(string text)
        {
            m_info.alpha = 0f;
            m_info.text = text;
            yield return Timer.Set(this, 0.5f, (progress) => { m_info.alpha = progress; });
            m_info.alpha = 1f;
            yield return new WaitForSecondsRealtime(2f);
            yield return Timer.Set(this, 0.5f, (progress) => { m_info.alpha = 1f - progress; });
            m_info.alpha = 0f;
        }
        private IEnumerator HideInfo()
        {
            // Captured once, so the lerp runs from wherever the alpha was when the hover ended
            // down to 0 over 2 s.
            float startAlpha = m_info.alpha;
            yield return Timer.Set(this, 2f, (progress) => { m_info.alpha = Mathf.Lerp(startAlpha, 0, progress); });
            m_info.alpha = 0f;
        }
        private void Update()
        {
            if (m_finished) return;
            if (m_skippable && !m_finished && Input.GetKey(KeyCode.Escape)) {
                m_finished = true;
                StartCoroutine(FadeOut());
                return;
            }
            // The roll scrolls 96 units per second of real time; holding Space makes that 768.
            float delta = Time.unscaledDeltaTime * 96f;
            if (m_skippable && !m_finished && Input.GetKey(KeyCode.Space)) {
                delta *= 8f;
            }
            if (m_skippable) {
                UpdateKills(delta);
                // The roll ends once its anchored y passes the text's own preferred height,
                // meaning the text has scrolled roughly its full length.
                if (m_victims.rectTransform.anchoredPosition.y > m_victimsHeight) {
                    m_finished = true;
                    StartCoroutine(FadeOut());
                }
            }
        }
        private IEnumerator FadeOut()
        {
            // Clears the frontend's skip-to-map flag before returning there.
            Frontend.SkipToMap = false;
            // The true argument makes the 3 s fade ignore the time scale, which matches the
            // realtime wait that follows.
            m_black.CrossFadeAlpha(1f, 3f, true);
            yield return new WaitForSecondsRealtime(3f);
            Game.Instance.ReturnToFrontend();
        }
        private void UpdateKills(float delta)
        {
            m_victims.transform.Translate(Vector3.up * delta);
        }
        private string BuildVictimsText()
        {
            string text = string.Empty;
            // Each victim takes five lines (name in larger small caps, then occupation, time,
            // location and tag), followed by a blank line.
            foreach (KillStat kill in Game.Save.m_stats.m_kills) {
                text += "<size=+16><smallcaps>" + kill.m_name + "</smallcaps></size>\n";
                text += kill.m_occupation + "\n";
                text += kill.m_time + "\n";
                text += kill.m_location + "\n";
                text += kill.m_tag + "\n\n";
            }
            text += "\n\nThank you for supporting independent developers!";
            return text;
        }
    }
}
