/*
 * Drives the world-map menu: choosing a town zooms the map onto it and slides in its mission list,
 * hovering a row fills in the briefing, and choosing an unlocked mission writes a frontend
 * manifest and opens outfitting. m_state tracks the layer the player is on (map, mission select,
 * outfitter, or the gang and stats overlays), and Back peels those layers off one at a time. The
 * zoom in and out share m_zoomProgress and m_zoomTimer, so either one can start partway through
 * the other and carry on from the current scale and position. The list shows only missions that
 * have an entry in the save, and its rows are mapped back to town missions by name.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    public class WorldScreen : MenuScreen
    {
        [SerializeField] private RectTransform m_map;
        [SerializeField] private Image m_mapImage;
        [SerializeField] private Transform m_townZoomPosition;
        [SerializeField] private GameObject m_missionsPanel;
        [SerializeField] private Text m_missionTitle;
        [SerializeField] private ListViewIcons m_missionList;
        [SerializeField] private GameObject m_missionBriefing;
        [SerializeField] private Image m_missionMedal;
        [SerializeField] private Text m_missionName;
        [SerializeField] private Text m_missionDescription;
        [SerializeField] private Text m_missionRewards;
        [SerializeField] private Text m_missionBests;
        [SerializeField] private GameObject m_outfittingObject;
        [SerializeField] private OutfittingPanel m_outfittingPanel;
        [SerializeField] private GangScreen m_gangScreen;
        [SerializeField] private Button m_lineupButton;
        [SerializeField] private StatsScreen m_statsScreen;
        /// <summary>
        /// Placeholders {0}, {3} and {6} take hex colours; {1:C0}, {4:C0} and {7:C0} format
        /// bounties as whole currency; {2} and {5} take the gold and silver requirement objects.
        /// </summary>
        private static readonly string REWARDS_FORMAT = "<size=30><b>Bounty Rewards</b></size>\n" +
                                                        "<color={0}>Gold</color> - {1:C0} - {2}\n" +
                                                        "<color={3}>Silver</color> - {4:C0} - {5}\n" +
                                                        "<color={6}>Bronze</color> - {7:C0} - Completion";
        private static readonly string PREVIOUS_BESTS_FORMAT = "<size=30><b>Previous Bests</b></size>\n{0}\n{1}";
        private static readonly string LOCKED_BY_MEMBERS_FORMAT = "<size=36><i>This mission requires</i> <b>{0} gang members</b></size>";
        private static readonly string LOCKED_BY_NOTORIETY_FORMAT = "<size=36><i>This mission requires</i> <b>gang notoriety {0}</b></size>";

        private List<Town> m_towns = new List<Town>();
        /// <summary>
        /// Holds two panel positions: "hidden", where the panel sits in the scene, and "menu", 750
        /// units to its left.
        /// </summary>
        private Dictionary<string, Vector3> m_missionSelectPositions;
        private bool m_pendingUnresolvedMission;
        private static readonly Color HALF_TRANSPARENT = new Color(1f, 1f, 1f, 0.5f);
        /// <summary>
        /// None applies while the screen is not showing, so Update ignores Tab then.
        /// </summary>
        private enum State { None, MapView, MissionSelect, Outfitter, Gang, Stats }
        private State m_state;
        /// <summary>
        /// Holds a single state, so the gang and stats overlays each restore the state that was
        /// current when they opened.
        /// </summary>
        private State m_prevState;
        /// <summary>
        /// Time in seconds for a full zoom and for the mission panel slide.
        /// </summary>
        private float m_selectTownTime = 0.375f;
        private float m_townZoom = 2.0f;
        private float m_selectMissionTime = 0.125f;
        private bool m_forceShowTownNames;
        private Town m_selectedTown;
        /// <summary>
        /// 0 means fully zoomed out and 1 means fully on the town. Both zoom directions read it so
        /// that a reversal resumes from the current point.
        /// </summary>
        private float m_zoomProgress;
        private uint m_zoomTimer;
        private Vector3 m_mapOrigin;
        private Vector3 m_mapDestination;
        private MissionData m_selectedMission;
        private void InitAnchors()
        {
            // Captured on each TransitionIn, so the map's position at that moment is the
            // zoomed-out origin.
            m_mapOrigin = m_map.position;
            m_missionSelectPositions = new Dictionary<string, Vector3>();
            Vector3 hiddenPosition = m_missionsPanel.transform.localPosition;
            m_missionSelectPositions["hidden"] = hiddenPosition;
            m_missionSelectPositions["menu"] = hiddenPosition + Vector3.left * 750f;
        }
        public override void TransitionIn()
        {
            base.TransitionIn();
            InitAnchors();
            // Every town is hidden, disabled, enabled and shown again, which puts each one back in
            // its plain, clickable state.
            Frontend.Instance.Towns.ForEach((t) => { t.Hide(); t.Disable(); t.Enable(); t.Show(); });
            m_selectedTown = null;
            Frontend.Instance.Event.SetSelectedGameObject(null);
            m_state = State.MapView;
        }
        public override void TransitionOut()
        {
            base.TransitionOut();
            m_state = State.None;
        }
        void Update()
        {
            if (m_state == State.MapView && Input.GetKeyDown(KeyCode.Tab)) {
                ToggleTownNames();
            }
        }
        /// <summary>
        /// Rebuilds the list only while the mission panel is active, because PopulateMissionsList
        /// needs a selected town.
        /// </summary>
        private void OnRecruit()
        {
            if (m_missionsPanel.activeSelf) {
                PopulateMissionsList();
            }
        }
        private void ToggleTownNames()
        {
            m_forceShowTownNames = !m_forceShowTownNames;
            Frontend.Instance.Towns.ForEach((Town town) => { town.ForceShowName(m_forceShowTownNames); });
            if (m_forceShowTownNames) {
                // Plays the zoom-in sound when names are forced on and the zoom-out sound when
                // they are turned off.
                Frontend.Instance.Music.PlayZoomIn();
            }
            else {
                Frontend.Instance.Music.PlayZoomOut();
            }
        }
        public override void Back()
        {
            if (m_state == State.MapView) {
                base.Back();
            }
            else if (m_state == State.MissionSelect) {
                UnselectTown();
            }
            else if (m_state == State.Outfitter) {
                UnselectMission();
            }
            else if (m_state == State.Gang) {
                // BackOverride returning false means the gang screen did not use the Back press
                // itself, so the whole overlay closes.
                if (m_gangScreen.BackOverride() == false) {
                    HideGang();
                }
            }
            else if (m_state == State.Stats) {
                HideStats();
            }
        }
        public void ShowGang()
        {
            m_gangScreen.TransitionIn();
            m_prevState = m_state;
            m_state = State.Gang;
        }
        public void HideGang()
        {
            m_gangScreen.TransitionOut();
            m_state = m_prevState;
        }
        public void ShowStats()
        {
            m_statsScreen.TransitionIn();
            m_prevState = m_state;
            m_state = State.Stats;
        }
        public void HideStats()
        {
            m_statsScreen.TransitionOut();
            m_state = m_prevState;
        }
        public void OnGameSaveLoaded()
        {
            Init();
        }
        public void OnReturnFromMission()
        {
            Init();
        }
        private void Init()
        {
            // refresh town lock state
            Frontend.Instance.Towns.ForEach((town) => { town.CheckLocked(); });
            // lineup
            m_lineupButton.interactable = (Game.Save.Assess.CurrentNotoriety >= 3 ? true : false);
        }
        public void SelectTown(Town town)
        {
            m_selectedTown = town;
            Debug.Log(Frontend.Instance.Towns.Count + " towns");
            // Only the other towns are hidden, but every town, the selected one included, is
            // disabled, so none can be clicked while zoomed in.
            Frontend.Instance.Towns.ForEach((t) => { if (m_selectedTown != t) t.Hide(); t.Disable(); });
            Frontend.Instance.Music.PlayClick();
            ZoomIntoTown();
            ShowMissions();
            HideMissionBriefing();
            m_state = State.MissionSelect;
        }
        /// <summary>
        /// Undoes SelectTown in reverse: the briefing and list go away, the map zooms out, and
        /// every town becomes visible and clickable again.
        /// </summary>
        private void UnselectTown()
        {
            HideMissionBriefing();
            HideMissions();
            ZoomOutOfTown();
            Frontend.Instance.Towns.ForEach((t) => { t.Enable(); t.Show(); });
            m_selectedTown = null;
            Frontend.Instance.Event.SetSelectedGameObject(null);
            Frontend.Instance.Music.PlayZoomIn();
            m_state = State.MapView;
        }
        private void ZoomIntoTown()
        {
            m_map.localScale = new Vector3(m_townZoom, m_townZoom, 1f);
            // The offset runs from the selected town to the zoom anchor; adding it to the origin
            // moves the town toward that anchor.
            Vector3 offset = m_townZoomPosition.position - m_selectedTown.transform.position;
            m_mapDestination = m_mapOrigin + offset;

            Frontend.Instance.Music.PlayZoomOut();

            // Cancelling any running zoom stops a zoom-out from fighting this one.
            Frontend.Time.CancelTimer(m_zoomTimer);
            // Resumes from the current progress. For example, at progress 0.5, alreadyElapsed is
            // 0.1875 s and the remaining time is 0.1875 s, so the ticks carry progress from 0.5 to
            // 1.
            float alreadyElapsed = m_selectTownTime * m_zoomProgress;
            float time = m_selectTownTime * (1f - m_zoomProgress);
            m_zoomTimer = Frontend.Time.SetTimer(time, () => {
                m_map.localScale = new Vector3(m_townZoom, m_townZoom, 1f);
                m_map.position = m_mapDestination;
                // Completion callback: it snaps to the final progress, scale, position and colour
                // so frame timing cannot leave the map slightly short.
                m_zoomProgress = 1f;
                m_mapImage.color = Color.Lerp(Color.white, WorldScreen.HALF_TRANSPARENT, m_zoomProgress);
            }, (elapsed) => {
                // Assumes elapsed counts from 0 for this timer; adding the time already covered
                // maps it onto the full 0 to 1 range.
                m_zoomProgress = (alreadyElapsed + elapsed) / m_selectTownTime;
                float zoom = Smooth.Lerp(1f, m_townZoom, m_zoomProgress);
                m_map.localScale = new Vector3(zoom, zoom, 1f);
                m_map.position = Smooth.Lerp(m_mapOrigin, m_mapDestination, m_zoomProgress);
                m_mapImage.color = Color.Lerp(Color.white, WorldScreen.HALF_TRANSPARENT, m_zoomProgress);
            });
        }
        public void ZoomOutOfTown()
        {
            Frontend.Time.CancelTimer(m_zoomTimer);
            // Mirrors the zoom-in. For example, at progress 0.6, alreadyElapsed is 0.15 s and the
            // remaining time is 0.225 s, so progress falls from 0.6 to 0.
            float alreadyElapsed = m_selectTownTime * (1f - m_zoomProgress);
            float time = m_selectTownTime * m_zoomProgress;
            m_zoomTimer = Frontend.Time.SetTimer(time, () => {
                m_map.localScale = new Vector3(1f, 1f, 1f);
                m_map.position = m_mapOrigin;
                m_zoomProgress = 0f;
                m_mapImage.color = Color.Lerp(Color.white, WorldScreen.HALF_TRANSPARENT, m_zoomProgress);
            }, (elapsed) => {
                m_zoomProgress = 1f - ((alreadyElapsed + elapsed) / m_selectTownTime);
                float zoom = Smooth.Lerp(1f, m_townZoom, m_zoomProgress);
                m_map.localScale = new Vector3(zoom, zoom, 1f);
                // Lerps toward m_mapDestination as set by the last zoom-in, so the path out
                // retraces the path in.
                m_map.position = Smooth.Lerp(m_mapOrigin, m_mapDestination, m_zoomProgress);
                m_mapImage.color = Color.Lerp(Color.white, WorldScreen.HALF_TRANSPARENT, m_zoomProgress);
            });
        }
        private void ShowMissions()
        {
            PopulateMissionsList();
            // The panel is activated just after this timer is set, so it is visible for the whole
            // slide from hidden to menu.
            Frontend.Time.SetTimer(m_selectTownTime, () => {
                m_missionsPanel.transform.localPosition = m_missionSelectPositions["menu"];
            }, (elapsed) => {
                float progress = elapsed / m_selectTownTime;
                Vector3 pos = Vector3.Lerp(m_missionSelectPositions["hidden"], m_missionSelectPositions["menu"], progress);
                m_missionsPanel.transform.localPosition = pos;
            });
            m_missionsPanel.SetActive(true);
        }
        public void HideMissions()
        {
            Frontend.Time.SetTimer(m_selectTownTime, () => {
                m_missionsPanel.transform.localPosition = m_missionSelectPositions["hidden"];
                // The panel is deactivated only after it has slid fully off, so it stays visible
                // while it moves.
                m_missionsPanel.SetActive(false);
            }, (elapsed) => {
                float progress = elapsed / m_selectTownTime;
                Vector3 pos = Vector3.Lerp(m_missionSelectPositions["menu"], m_missionSelectPositions["hidden"], progress);
                m_missionsPanel.transform.localPosition = pos;
            });
        }
        private void PopulateMissionsList()
        {
            m_missionList.Clear();
            // Missions with no entry in Game.Save.m_missions are left out entirely. Value 1 marks
            // a row as unlocked and 0 as locked, and SelectMission checks that value.
            foreach (MissionData mission in m_selectedTown.GetAllMissions()) {
                ListViewIconsItemDescription item = new ListViewIconsItemDescription();
                item.Name = mission.Name;
                item.Icon = m_missionList.DefaultItem.Icon.sprite;
                MissionSave missionSave = Game.Save.m_missions.Find((x) => x.m_name == mission.Name);
                if (missionSave != null) {
                    item.Icon = GetMedalIcon(mission, missionSave);
                    item.Value = mission.IsUnlocked ? 1 : 0;
                    m_missionList.Add(item);
                }
            }
            m_missionList.UpdateItems();
        }
        public Sprite GetMedalIcon(MissionData mission, MissionSave missionSave)
        {
            // A null save shows the locked icon, a completed mission shows the medal it earned,
            // and otherwise the icon follows the mission's unlock state.
            if (missionSave == null) {
                return Frontend.Icons.LockedMission;
            }
            if (missionSave.m_completed) {
                return Frontend.GetMedalIcon(missionSave.m_receivedMedal);
            }
            else {
                return mission.IsUnlocked ? Frontend.Icons.UnlockedMission : Frontend.Icons.LockedMission;
            }
        }
        public void SelectMission()
        {
            // A locked row is refused: the selection is cleared, an error sounds, and the rewards
            // text flashes red instead of moving on.
            if (m_missionList.SelectedItem.Value == 0) {
                m_missionList.DeselectAll();
                Frontend.Instance.Music.PlayError();
                // Progress runs from 0 to 1 over 1.5 s. PingPong with length 0.166, scaled by 6,
                // swings the lerp between 0 and about 1, which gives roughly three red pulses.
                Timer.SetWithoutYield(this, 1.5f, (progress) => { float lerpValue = Mathf.PingPong(progress, 0.166f) * 6f; m_missionRewards.color = Color.Lerp(Color.white, Color.red, lerpValue); });
                return;
            }
            // SetMission has to run first, because CreateManifest reads m_selectedMission.
            SetMission();
            CreateManifest();
            HideMissionList();
            ShowOutfits();
            Frontend.Instance.Music.PlayClick();
            m_state = State.Outfitter;
        }
        private void UnselectMission()
        {
            HideOutfits();
            ShowMissionList();
            UnsetMission();
            m_state = State.MissionSelect;
        }
        private void SetMission()
        {
            // The panel is hidden through its renderer alpha instead of being deactivated;
            // UnsetMission sets it back to 1.
            m_missionsPanel.GetComponent<CanvasRenderer>().SetAlpha(0f);
            m_selectedMission = MissionInRow(m_missionList.SelectedIndex);
            UpdateMissionBriefing(m_selectedMission);
        }
        /// <summary>
        /// The selected town's mission in a row of the list; the list leaves out missions not in
        /// the save, so the row is matched by name.
        /// </summary>
        private MissionData MissionInRow(int row)
        {
            // A row at or past the item count gives null, and so does a name that matches none of
            // the town's missions.
            return row < m_missionList.GetItemsCount() ? m_selectedTown.GetAllMissions().Find((m) => m.Name == m_missionList.DataSource[row].Name) : null;
        }
        private void UnsetMission()
        {
            m_selectedMission = null;
            // Rebuilding the list restores the rows and icons, since the list was hidden while
            // outfitting.
            PopulateMissionsList();
            m_missionsPanel.GetComponent<CanvasRenderer>().SetAlpha(1f);
        }
        private void CreateManifest()
        {
            Manifest manifest = new Manifest();
            // The manifest records the town's file name, the mission name and the number of agents
            // the mission needs.
            manifest.m_town = m_selectedTown.Filename;
            manifest.m_mission = m_selectedMission.Name;
            manifest.m_numAgents = m_selectedMission.NumberOfAgents;
            Frontend.Manifest = manifest;
        }
        private void ShowMissionList()
        {
            m_missionTitle.enabled = true;
            m_missionList.gameObject.SetActive(true);
        }
        private void HideMissionList()
        {
            m_missionTitle.enabled = false;
            m_missionList.gameObject.SetActive(false);
        }
        private void ShowSelectedTown()
        {
            m_selectedTown.gameObject.SetActive(true);
        }
        private void HideSelectedTown()
        {
            m_selectedTown.gameObject.SetActive(false);
        }
        private void ShowOutfits()
        {
            m_outfittingObject.SetActive(true);
            m_outfittingPanel.Init(m_selectedMission);
        }
        private void HideOutfits()
        {
            m_outfittingObject.SetActive(false);
            m_outfittingPanel.Unload();
        }
        private void UpdateMissionBriefing(MissionData mission)
        {
            // Rows reach this method from the list, which only holds missions that have a save
            // entry, and the unlocked path below dereferences missionSave.
            MissionSave missionSave = Game.Save.m_missions.Find((x) => x.m_name == mission.Name);
            m_missionMedal.sprite = GetMedalIcon(mission, missionSave);
            m_missionName.text = mission.Name;
            // The description is reset here, so the objectives appended below do not pile up
            // across repeated hovers.
            m_missionDescription.text = mission.Description;
            if (mission.IsUnlocked) {
                MissionRewards rewards = mission.Rewards;
                m_missionRewards.text = string.Format(REWARDS_FORMAT,
                                                      ColorTypeConverter.ToRGBHex(Frontend.MedalToColor(Medal.Gold)), rewards.m_goldBounty, rewards.m_goldRequirements,
                                                      ColorTypeConverter.ToRGBHex(Frontend.MedalToColor(Medal.Silver)), rewards.m_silverBounty, rewards.m_silverRequirements,
                                                      ColorTypeConverter.ToRGBHex(Frontend.MedalToColor(Medal.Bronze)), rewards.m_bronzeBounty);
                if (missionSave.m_completed) {
                    string fastest = "Fastest Time: ";
                    string fewest = "Fewest Deaths: ";
                    // A "» " prefix marks whichever best, time or deaths, is part of the gold
                    // requirements.
                    if (mission.Rewards.m_goldRequirements.m_timeLimitRequired) {
                        fastest = "» " + fastest;
                    }
                    if (mission.Rewards.m_goldRequirements.m_deathLimitRequired) {
                        fewest = "» " + fewest;
                    }
                    // The minimum time and the minimum deaths are taken separately across all
                    // results, so the two bests can come from different runs.
                    m_missionBests.text = string.Format(PREVIOUS_BESTS_FORMAT,
                                                         fastest + TimeManager.ConvertTimeToString(missionSave.m_results.Min((result) => result.m_time)),
                                                         fewest + missionSave.m_results.Min((result) => result.m_deaths));
                }
                else {
                    m_missionBests.text = string.Empty;
                }
            }
            else {
                // Missing notoriety is checked before missing members, so a mission short on both
                // shows the notoriety message. If neither is missing, an error is logged and the
                // rewards text is left as it was.
                if (mission.HasNotoriety == false) {
                    m_missionRewards.text = string.Format(LOCKED_BY_NOTORIETY_FORMAT, mission.Requirement);
                }
                else if (mission.HasMembers == false) {
                    m_missionRewards.text = string.Format(LOCKED_BY_MEMBERS_FORMAT, mission.NumberOfAgents);
                }
                else {
                    Debug.LogError("Unreachable code reached.");
                }
            }
            m_missionDescription.text += "\n\n<size=30><b>Objectives</b></size>\n";
            // Objectives are numbered from 1, so the first line reads "1. " followed by the
            // objective.
            for (int i = 0; i < mission.Objectives.Length; i++) {
                m_missionDescription.text += (i + 1).ToString() + ". " + mission.Objectives[i] + "\n";
            }
            ShowMissionBriefing();
        }
        public void HighlightMission(int index)
        {
            Frontend.Instance.Music.PlayHover();
            // The hover sound plays even with no town selected, but the briefing only updates when
            // a town is selected and the row maps to a mission.
            if (m_selectedTown == null) return;
            MissionData mission = MissionInRow(index);
            if (mission != null) {
                UpdateMissionBriefing(mission);
            }
        }
        public void ShowMissionDescription()
        {
            m_missionDescription.enabled = true;
        }
        public void HideMissionDescription()
        {
            m_missionDescription.enabled = false;
        }
        public void ShowMissionBriefing()
        {
            m_missionBriefing.SetActive(true);
        }
        public void HideMissionBriefing()
        {
            m_missionBriefing.SetActive(false);
        }
    }
}
