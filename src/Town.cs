/*
 * Drives one town button on a map. The button shows a name label that slides open by widening a
 * mask. It marks the town as new when any of its missions appears unfinished in the save, and it
 * disables and hides itself when none of its missions appear there. Unlock state is computed in
 * Start and again on every Show. ShowName and HideName only move a target value and play sounds,
 * and Update eases the mask toward that target every frame. ForceShowName pins the label open or
 * shut, but only while the button is interactable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Linq;

namespace Boomtown
{
    public class Town : MonoBehaviour
    {
        /// <summary>
        /// Full size of the name mask. Only the width scales with progress, so at 0.5 the mask is
        /// 128 × 48.
        /// </summary>
        readonly Vector2 m_maskDefaultSize = new Vector2(256.0f, 48.0f);
        float m_nameSlideSpeed = 4.0f; // Higher = faster

        Button m_button;
        EventTrigger m_eventTrigger;
        Image m_maskImage;

        /// <summary>
        /// Slide progress from 0 to 1, the target it moves toward, and whether the label is pinned
        /// so that hover has no effect.
        /// </summary>
        float m_nameSlideProgress = 0.0f;
        float m_nameSlideDesiredValue = 0.0f;
        bool m_forceShowName = false;

        [SerializeField]
        TMP_Text m_displayText;
        [SerializeField]
        RectTransform m_nameMask;
        [SerializeField]
        Graphic m_graphic;
        [SerializeField]
        string m_filename; // Used for display name since this is how level filenames are defined in build settings
        [SerializeField]
        MissionData[] m_missions; // The missions that can be generated from this town

        [SerializeField]
        GameObject m_new;

        public String Filename { get { return m_filename; } }

        void Awake()
        {
            m_button = GetComponent<Button>();
            m_eventTrigger = GetComponent<EventTrigger>();

            m_displayText.text = Filename;
            m_new.SetActive(false);

            m_maskImage = m_nameMask.GetComponent<Image>();
            // The mask starts out not catching raycasts; ShowName and ForceShowName(true) turn
            // raycasts on.
            m_maskImage.raycastTarget = false;
        }

        void Start()
        {
            CheckLocked();
        }

        void Update()
        {
            UpdateName();
        }

        public void CheckLocked()
        {
            // Collects the saved missions whose names match any of this town's MissionData names.
            var unlockedMissions = Game.Save.m_missions.FindAll((MissionSave unlockedMission) =>
            {
                return m_missions.Any((mission) => mission.Name == unlockedMission.m_name);
            });

            var unlocked = unlockedMissions != null && unlockedMissions.Count > 0;

            // With no match the town is made non-interactable and invisible, and Disable and Hide
            // both clear the new badge.
            if (!unlocked)
            {
                Disable();
                Hide();
            }

            if (unlocked)
            {
                // The new badge is only switched on here, and only while at least one matching
                // mission is not completed.
                if (unlockedMissions.Any(mission => mission.m_completed == false))
                {
                    m_new.SetActive(true);
                }
            }
        }

        public void Disable()
        {
            m_button.interactable = false;
            m_eventTrigger.enabled = false;
            m_new.SetActive(false);
        }

        public void Hide()
        {
            m_graphic.enabled = false;
            m_new.SetActive(false);
            m_nameSlideDesiredValue = 0.0f;
        }

        public void Enable()
        {
            m_button.interactable = true;
            m_graphic.enabled = true;
            // Fades to the button's normal colour over 0.125 s, ignoring time scale and leaving
            // alpha unchanged.
            m_graphic.CrossFadeColor(m_button.colors.normalColor, 0.125f, true, false);
            m_eventTrigger.enabled = true;

            // Runs after interactable is set true, because ForceShowName returns early on a
            // non-interactable button.
            ForceShowName(m_forceShowName);
        }

        public void Show()
        {
            m_graphic.enabled = true;
            // Rechecks the save, which may disable and hide the town again; ForceShowName then
            // does nothing.
            CheckLocked();
            ForceShowName(m_forceShowName);
        }

        public List<MissionData> GetAllMissions()
        {
            return m_missions.ToList();
        }

        public MissionData GetMission(int index)
        {
            // With three missions, index 3 or more returns null; a negative index still throws.
            if (m_missions.Count() <= index) return null;
            return m_missions[index];
        }

        public void ShowName()
        {
            // When the label is pinned open, hovering only plays the hover sound.
            if (!m_forceShowName)
            {
                m_nameSlideDesiredValue = 1.0f;
                m_maskImage.raycastTarget = true;
                Frontend.Instance.Music.PlayZoomIn();
            }
            else
            {
                Frontend.Instance.Music.PlayHover();
            }
        }

        public void HideName()
        {
            if (!m_forceShowName)
            {
                m_nameSlideDesiredValue = 0.0f;
                m_maskImage.raycastTarget = false;

                // The zoom-out sound plays only on an interactable button whose label is more than
                // three quarters open.
                if (m_button.interactable && m_nameSlideProgress > 0.75f) // If the button is still like, enabled and the user it actively closing it
                {
                    Frontend.Instance.Music.PlayZoomOut();
                }
            }
        }

        public void ForceShowName(bool value)
        {
            // On a non-interactable button nothing changes, including the stored force flag.
            if (!m_button.interactable) return;

            m_nameSlideDesiredValue = value == false ? 0.0f : 1.0f;
            m_forceShowName = value;
            m_maskImage.raycastTarget = value;
        }

        void UpdateName()
        {
            // At speed 4 a full slide takes 0.25 s of scaled time, so it pauses with
            // Time.timeScale.
            m_nameSlideProgress = Mathf.MoveTowards(m_nameSlideProgress, m_nameSlideDesiredValue, Time.deltaTime * m_nameSlideSpeed);
            m_nameMask.sizeDelta = new Vector2(m_maskDefaultSize.x * m_nameSlideProgress, m_maskDefaultSize.y);
            // The text copies the graphic's current rendered colour, so it follows the cross-fade
            // started in Enable.
            m_displayText.color = m_graphic.canvasRenderer.GetColor();
        }
    }
}
