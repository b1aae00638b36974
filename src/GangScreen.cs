/*
 * Shows the gang: one animated figure per saved character in the member slots, and one per
 * recruitable or near-recruitable prospect in the prospect slots. The figures are built on
 * TransitionIn and destroyed only after the fade of TransitionOut. Selecting a figure lifts it out
 * of its slot to a focus position beside a details panel, and unselecting or recruiting brings it
 * back down. PanRight and PanLeft slide a shared panner by one screen width to and from the
 * recruiting view, crossfading the campfire audio. m_currentSelected, m_prevParent and
 * m_prevCharPosition carry state from SelectCharacter to UnselectCharacter or RecruitCharacter,
 * and m_backButton.interactable is off while any of these timed moves runs.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class GangScreen : MenuScreen
    {
        [SerializeField] LineupAnimator m_outlawTemplate;
        [SerializeField] Transform m_memberSlotGroup;
        [SerializeField] Transform m_prospectSlotGroup;

        [SerializeField] Text m_slotsAvailable;
        [SerializeField] Text m_money;
        [SerializeField] Button m_recruitButton;
        [SerializeField] CanvasGroup m_outlawPanel;
        [SerializeField] Transform m_outlawFocusPosition;
        [SerializeField] LineupDetails m_lineupDetails;
        [SerializeField] Transform m_panner;
        [SerializeField] Button m_backButton;
        [SerializeField] GameObject m_campFire;
        [SerializeField] RawImage m_campFireImage;
        [SerializeField] RecruitBanner m_recruitBanner;

        /// <summary>
        /// Slot lists are filled in Awake, and the outlaw lists are filled in Load and emptied in
        /// Unload. Member figure n sits in member slot n, and RecruitCharacter relies on this when
        /// it picks slot Count - 1.
        /// </summary>
        List<RectTransform> m_memberSlots = new List<RectTransform>();
        List<LineupAnimator> m_memberOutlaws = new List<LineupAnimator>();
        List<RectTransform> m_prospectSlots = new List<RectTransform>();
        List<LineupAnimator> m_prospectOutlaws = new List<LineupAnimator>();
        CanvasGroup m_canvasGroup;
        const float m_fadeInTime = 0.5f;
        const float m_fadeOutTime = 0.5f;

        bool m_recruiting = false;
        const string NO_SPOTS_LEFT = "gang is full";
        const string ONE_SPOT_LEFT = "1 spot left";
        const string SPOTS_LEFT = " spots left";

        /// <summary>
        /// Set by SelectCharacter and read when the figure goes back: the world position it left
        /// from and the parent it had. They mean something only while m_currentSelected is not
        /// null.
        /// </summary>
        Vector3 m_prevCharPosition;
        Transform m_prevParent;
        LineupAnimator m_currentSelected;

        protected override void Awake()
        {
            base.Awake();

            m_canvasGroup = GetComponent<CanvasGroup>();

            // Slots are indexed in hierarchy order as GetComponentsInChildren returns them, less
            // the group's own RectTransform if it has one.
            m_memberSlots = m_memberSlotGroup.GetComponentsInChildren<RectTransform>().Where(slot => slot != m_memberSlotGroup).ToList();
            m_prospectSlots = m_prospectSlotGroup.GetComponentsInChildren<RectTransform>().Where(slot => slot != m_prospectSlotGroup).ToList();
        }

        /// <summary>
        /// Figures and status text are built before the fade starts, so the screen is already
        /// filled when it becomes visible. Each tick lerps alpha from 0 to 1 over m_fadeInTime, and
        /// the completion callback pins it to exactly 1.
        /// </summary>
        public override void TransitionIn()
        {
            base.TransitionIn();   
            Load();
            UpdateStatus();
            m_recruitButton.interactable = true;

            Frontend.Time.SetTimer(m_fadeInTime, 
                ()=> {
                    m_canvasGroup.alpha = 1f;
                },
                (elapsed) => {
                    m_canvasGroup.alpha = Mathf.Lerp(0f, 1f, elapsed / m_fadeInTime);
                });

            m_campFire.SetActive(true);
            Frontend.Instance.Music.Muffle(true);
            Frontend.Instance.Music.EnableCampFire(true);
        }

        /// <summary>
        /// Figures are destroyed and the base screen is disabled only after the fade, so they stay
        /// visible while alpha falls. The campfire and music changes below happen at once.
        /// </summary>
        public override void TransitionOut()
        {
            Frontend.Time.SetTimer(m_fadeOutTime, 
                ()=>{
                    Unload();
                    base.TransitionOut();
                },
                (elapsed) => {
                    m_canvasGroup.alpha = Mathf.Lerp(1f, 0f, elapsed / m_fadeOutTime);
                });

            m_campFire.SetActive(false);
            Frontend.Instance.Music.Muffle(false);
            Frontend.Instance.Music.EnableCampFire(false);
        }

        public bool BackOverride()
        {
            // Back is ignored while an animation runs. True means the press was used (or
            // ignored): first to leave the focus view, then to pan back from recruiting; false
            // leaves it to the default back handling.
            if (!m_backButton.interactable)
            {
                return true;
            }

            if (m_currentSelected != null) 
            {
                UnselectCharacter();
                return true;
            }
            
            if (m_recruiting)
            {
                PanLeft();
                return true;
            }            

            return false;
        }
        
        /// <summary>
        /// Each figure is a copy of m_outlawTemplate, parented to the slot with the same index and
        /// zeroed to sit at the slot's origin. This needs at least as many slots as characters, and
        /// as many as prospects.
        /// </summary>
        void Load()
        {
            for (int i = 0; i < Game.Save.m_characters.Count; i++)
            {
                LineupAnimator lineupAnimator = Instantiate(m_outlawTemplate, m_memberSlots[i]);
                lineupAnimator.transform.localPosition = Vector3.zero;
                lineupAnimator.Init(Game.Save.m_characters[i]);
                lineupAnimator.Enable();
                lineupAnimator.gameObject.SetActive(true);
                m_memberOutlaws.Add(lineupAnimator);
            }

            for (int i = 0; i < Game.Save.m_prospects.Count; i++)
            {
                // Prospects that are neither recruitable nor near recruitable get no figure, but
                // the loop index still advances. With prospects A, B and C where only B and C
                // qualify, slot 0 stays empty and B and C take slots 1 and 2.
                if (!(Game.Save.m_prospects[i].IsRecruitable || Game.Save.m_prospects[i].IsNearRecruitable))
                {
                    continue;
                }

                LineupAnimator lineupAnimator = Instantiate(m_outlawTemplate, m_prospectSlots[i]);
                lineupAnimator.transform.localPosition = Vector3.zero;
                lineupAnimator.Init(Game.Save.m_prospects[i]);
                lineupAnimator.Enable();
                lineupAnimator.gameObject.SetActive(true);
                m_prospectOutlaws.Add(lineupAnimator);
            } 
        }

        /// <summary>
        /// Destroys every figure Load created and clears both lists, so the next Load starts empty
        /// instead of stacking duplicates.
        /// </summary>
        void Unload()
        {
            m_memberOutlaws.ForEach(outlaw =>
            {
                Destroy(outlaw.gameObject);
            });
            m_memberOutlaws.Clear();

            m_prospectOutlaws.ForEach(outlaw =>
            {
                Destroy(outlaw.gameObject);
            });
            m_prospectOutlaws.Clear();
        }

        void UpdateStatus()
        {
            // Free spots are current notoriety minus gang size: notoriety 5 with 3 members gives 2
            // and the text "2 spots left". Any result of 0 or below, negative ones included, shows
            // the full message.
            int slotsAvailable = Game.Save.Assess.CurrentNotoriety - Game.Save.m_characters.Count;
            if (slotsAvailable <= 0)
            {
                m_slotsAvailable.text = NO_SPOTS_LEFT;
            }
            else if (slotsAvailable == 1)
            {
                m_slotsAvailable.text = ONE_SPOT_LEFT;
            }
            else
            {
                m_slotsAvailable.text = slotsAvailable + SPOTS_LEFT;
            }

            // C0 formats the money as currency with no decimal places, using the current culture's
            // symbol.
            m_money.text = string.Format("{0:C0} available", Game.Save.m_money);
        }

        /// <summary>
        /// Only member figures are unhighlighted here, not prospect figures.
        /// </summary>
        public void SelectCharacter(LineupAnimator animator)
        {
            m_memberOutlaws.ForEach(outlaw =>
            {
                outlaw.Highlight(false);
            });
            m_currentSelected = animator;
            m_prevParent = animator.transform.parent;
            m_outlawPanel.gameObject.SetActive(true);
            // Reparenting to the screen takes the figure out of its slot; m_prevParent is saved
            // first so UnselectCharacter can put it back. SetParent keeps world position by
            // default, so the position read afterwards is still the slot position.
            animator.transform.SetParent(transform);
            StartCoroutine(Game.InvokeNextFrame(animator.Disable));
            m_prevCharPosition = animator.transform.position;

            // The second argument tells the details panel whether the figure is a prospect rather
            // than a member.
            m_lineupDetails.Init(animator.Save, m_prospectOutlaws.Contains(animator));
            // Back stays locked for the 0.5 s move to the focus position. The completion callback
            // snaps the figure and the panel to their final values and unlocks it.
            m_backButton.interactable = false;

            Frontend.Time.SetTimer(0.5f,
                () =>
                {
                    m_outlawPanel.alpha = 1f;
                    animator.transform.position = m_outlawFocusPosition.transform.position;
                    m_backButton.interactable = true;
                },
                (elapsed) =>
                {
                    float progress = elapsed / 0.5f;
                    m_outlawPanel.alpha = Mathf.Lerp(0f, 1f, progress);
                    animator.transform.position = Smooth.Lerp(m_prevCharPosition, m_outlawFocusPosition.transform.position, progress);
                });
        }

        /// <summary>
        /// Needs a current selection. The parent is restored at once, but the figure is moved in
        /// world space from the focus position back to the remembered position over 0.5 s. Only the
        /// completion callback re-enables it and clears the selection.
        /// </summary>
        public void UnselectCharacter()
        {
            m_currentSelected.transform.SetParent(m_prevParent);

            Frontend.Time.SetTimer(0.5f,
                ()=>{
                    m_outlawPanel.alpha = 0f;
                    m_currentSelected.transform.position = m_prevCharPosition;
                    m_currentSelected.Enable();
                    m_currentSelected = null;
                    m_outlawPanel.gameObject.SetActive(false);
                    m_backButton.interactable = true;
                },
                (elapsed) => {
                    m_backButton.interactable = false;
                    float progress = elapsed / 0.5f;
                    m_outlawPanel.alpha = Mathf.Lerp(1f, 0f, progress);
                    m_currentSelected.transform.position = Smooth.Lerp(m_outlawFocusPosition.transform.position, m_prevCharPosition, progress);
                });
        }

        /// <summary>
        /// Moves the panner left by one screen width to show the recruiting side. With a 1920-wide
        /// screen and the panner at x 960, it ends at x -960. The campfire ratio falls from 1 to 0
        /// as progress rises.
        /// </summary>
        public void PanRight()
        {
            m_recruitButton.gameObject.SetActive(false);
            m_recruiting = true;
            m_backButton.interactable = false;

            Vector3 origin = m_panner.position;
            Vector3 destination = m_panner.position;
            destination.x -= Screen.width;
            Frontend.Time.SetTimer(0.5f,
                ()=>{
                    m_panner.transform.position = destination;
                    m_backButton.interactable = true;
                    Frontend.Instance.Music.SetCampfireRatio(0f);
                },
                (elapsed) => {
                    float progress = elapsed / 0.5f;
                    m_panner.transform.position = Smooth.Lerp(origin, destination, progress);
                    Frontend.Instance.Music.SetCampfireRatio(1f - progress);
                });
        }

        /// <summary>
        /// Mirror of PanRight: adds one screen width back and raises the campfire ratio from 0 to
        /// 1. The recruit button and m_recruiting are restored only when the move completes.
        /// </summary>
        public void PanLeft()
        {
            Vector3 origin = m_panner.position;
            Vector3 destination = m_panner.position;
            destination.x += Screen.width;

            Frontend.Time.SetTimer(0.5f, 
                ()=>{
                    m_panner.transform.position = destination;
                    m_recruitButton.gameObject.SetActive(true);
                    m_recruiting = false;
                    m_backButton.interactable = true;
                    Frontend.Instance.Music.SetCampfireRatio(1f);
                },
                (elapsed) =>{
                    m_backButton.interactable = false;
                    float progress = elapsed / 0.5f;
                    m_panner.transform.position = Smooth.Lerp(origin, destination, progress);
                    Frontend.Instance.Music.SetCampfireRatio(progress);
                });
        }

        /// <summary>
        /// Needs a selected prospect. Its save data moves from prospects to characters and is
        /// tagged with the current date before RecruitCharacter deducts the cost, so Save writes
        /// both the move and the new money total. PanLeft's timer then runs alongside
        /// RecruitCharacter's, and both last 0.5 s.
        /// </summary>
        public void Recruit()
        {
            Game.Save.m_prospects.Remove(m_currentSelected.Save);
            Game.Save.m_characters.Add(m_currentSelected.Save);

            m_currentSelected.Save.m_tag = string.Format("Recruited on {0:MMMM d, yyyy}", System.DateTime.Now);

            RecruitCharacter();
            Game.Save.Save();
            Game.Broadcast("OnRecruit");
            
            PanLeft();
        }

        /// <summary>
        /// Moves the selected figure to the end of the member list and into the member slot with
        /// that index: with 3 members already, it becomes index 3 and goes to m_memberSlots[3].
        /// UpdateStatus runs after the cost is subtracted, so both texts show the new values.
        /// </summary>
        public void RecruitCharacter()
        {
            m_prospectOutlaws.Remove(m_currentSelected);
            m_memberOutlaws.Add(m_currentSelected);
            Game.Save.m_money -= m_currentSelected.Save.m_cost;
            UpdateStatus();

            Transform slot = m_memberSlots[m_memberOutlaws.Count -1];
            m_currentSelected.transform.SetParent(slot);

            m_backButton.interactable = false;

            m_recruitBanner.Show(m_currentSelected.Save);
            Frontend.Instance.Music.PlayRecruit();
            
            Frontend.Time.SetTimer(m_fadeInTime,
                () => {
                    m_outlawPanel.alpha = 0f;
                    // Snaps the figure onto its slot and clears the selection, ending the state
                    // SelectCharacter began.
                    m_currentSelected.transform.position = slot.position;
                    m_currentSelected.Enable();
                    m_currentSelected = null;
                    m_outlawPanel.gameObject.SetActive(false);
                    m_backButton.interactable = true;
                },
                (elapsed) =>
                {
                    float progress = elapsed / m_fadeInTime;
                    m_outlawPanel.alpha = Mathf.Lerp(1f, 0f, progress);
                    m_currentSelected.transform.position = Smooth.Lerp(m_outlawFocusPosition.transform.position, slot.position, progress);
                });
        }
    }
}
