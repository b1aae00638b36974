/*
 * Runs one character's outfitting row, which opens and closes by animating its height between 0
 * and RECT_HEIGHT. Awake collapses the row and hides the weapon slot. StartOutfitting and
 * StopOutfitting show or hide the slot, and StopOutfitting also empties it. Show and Hide share
 * m_displayProgress (0 collapsed, 1 open), so calling one partway through the other cancels the
 * running timer and continues from the current height. The animation does not restart from an end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UIWidgets;

namespace Boomtown
{
    public class Outfit : MonoBehaviour
    {
        [SerializeField]
        WeaponSelection m_weaponSelection;

        RectTransform m_rectTransform;
        /// <summary>
        /// Height of the fully open row. Awake sets the height to 0, and Show grows it back to this
        /// value.
        /// </summary>
        const float RECT_HEIGHT = 160.0f;

        public CharacterSave Character { get { return m_character; } }
        public WeaponSelection WeaponSelection { get { return m_weaponSelection; } }
        public int Weapon { get { return m_weaponSelection.Index; } }

        CharacterSave m_character;
        CanvasGroup m_canvasGroup;

        /// <summary>
        /// Maps a weapon index to its display name; WeaponSelection plays its slot sounds in this
        /// same order.
        /// </summary>
        public static Dictionary<int, string> WeaponNames = new Dictionary<int, string>()
        {
            { 0, "Revolver" },
            { 1, "Rifle" },
            { 2, "Shotgun" }
        };

        void Awake()
        {
            m_weaponSelection.gameObject.SetActive(false);
            m_canvasGroup = GetComponent<CanvasGroup>();
            m_rectTransform = GetComponent<RectTransform>();
            // The row starts collapsed to zero height while keeping its width.
            var v = m_rectTransform.sizeDelta;
            v.y = 0.0f;
            m_rectTransform.sizeDelta = v;
        }

        public void StartOutfitting()
        {
            m_weaponSelection.gameObject.SetActive(true);
        }

        public void StopOutfitting()
        {
            m_weaponSelection.gameObject.SetActive(false);
            // Clear empties the slot so the next outfitting starts with no weapon in it.
            m_weaponSelection.Clear();
        }

        public void LoadCharacter(CharacterSave character)
        {
            m_character = character;
        }

        /// <summary>
        /// Id of the running show or hide timer, which is cancelled before a new one starts.
        /// </summary>
        uint m_displayTimer = 0;
        /// <summary>
        /// Current openness from 0 to 1, written on each tick and at completion by both Show and
        /// Hide.
        /// </summary>
        float m_displayProgress = 0.0f;
        float m_displayTime = 0.35f;

        public void Hide()
        {
            Frontend.Time.CancelTimer(m_displayTimer);
            // Hide gets only the time the remaining shrink needs. At progress 0.6, alreadyElapsed
            // is 0.35 × 0.4 = 0.14 and t is 0.21; on the first tick progress is 1 − 0.14/0.35 =
            // 0.6, and at elapsed 0.21 it reaches 0.
            var alreadyElapsed = m_displayTime * (1.0f - m_displayProgress);
            var t = m_displayTime * m_displayProgress;

            m_displayTimer = Frontend.Time.SetTimer(t,
                () => {
                    m_displayProgress = 0.0f;
                    var v = m_rectTransform.sizeDelta;
                    v.y = 0.0f;
                    m_rectTransform.sizeDelta = v;
                    // Hide's per-tick step leaves alpha alone, so alpha drops to zero only when
                    // this completion step runs.
                    m_canvasGroup.alpha = 0.0f;
                },
                (float elapsed) => {
                    m_displayProgress = 1.0f - ((alreadyElapsed + elapsed) / m_displayTime);
                    var v = m_rectTransform.sizeDelta;
                    v.y = Mathf.Lerp(0.0f, RECT_HEIGHT, m_displayProgress);
                    m_rectTransform.sizeDelta = v;
                });
        }

        public void Show()
        {
            Frontend.Time.CancelTimer(m_displayTimer);
            // Show mirrors Hide. At progress 0.2, alreadyElapsed is 0.07 and t is 0.28; on each
            // tick progress is (0.07 + elapsed) / 0.35, reaching 1 at elapsed 0.28.
            var alreadyElapsed = m_displayTime * m_displayProgress;
            var t = m_displayTime * (1.0f - m_displayProgress);

            m_displayTimer = Frontend.Time.SetTimer(t,
                () => {
                    m_displayProgress = 1.0f;
                    var v = m_rectTransform.sizeDelta;
                    v.y = RECT_HEIGHT;
                    m_rectTransform.sizeDelta = v;
                    m_canvasGroup.alpha = 1.0f;
                },
                (float elapsed) => {
                    m_displayProgress = (alreadyElapsed + elapsed) / m_displayTime;
                    var v = m_rectTransform.sizeDelta;
                    v.y = Mathf.Lerp(0.0f, RECT_HEIGHT, m_displayProgress);
                    m_rectTransform.sizeDelta = v;
                    // While showing, alpha rises with the height, so a half-open row is half
                    // transparent.
                    m_canvasGroup.alpha = m_displayProgress;
                });

        }
    }
}
