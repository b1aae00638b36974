/*
 * Shows a character's name, body and head on a UI panel, and keeps the head animated with two
 * endless coroutines. Init must run before the first Update, because Update reads head sprites
 * from the stored save every frame. BlinkRoutine toggles the blink flag and TurnHead picks a gaze
 * direction. Update combines the two through the lookup tables into an index into the head sprite
 * array, so that array needs at least seven entries (indices 0 to 6).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class FrontendCharacterAnimator : MonoBehaviour
    {
        [SerializeField]
        protected Text m_name;
        [SerializeField]
        protected Image m_head;
        [SerializeField]
        protected Image m_body;

        protected CharacterSave m_save;

        private const float MIN_BLINK_INTERVAL = 3f;
        private const float MAX_BLINK_INTERVAL = 4f;
        private const float BLINK_DURATION = 0.15f;
        private bool m_blink = false;

        private enum Look
        {
            Center,
            Left,
            Right
        }

        private Look m_look = Look.Center;
        private const float MIN_LOOK_INTERVAL = 3f;
        private const float MAX_LOOK_INTERVAL = 6f;

        /// <summary>
        /// Head sprite index for each gaze with the eyes open. Center maps to 1, the same index
        /// Init uses for the first head sprite.
        /// </summary>
        private static Dictionary<Look, int> m_normalLook = new Dictionary<Look, int>()
        {
            { Look.Center, 1 },
            { Look.Left, 0 },
            { Look.Right, 2 },
        };

        /// <summary>
        /// The same gazes with the eyes closed, each four above its open-eyed index, so Left goes
        /// from 0 to 4.
        /// </summary>
        private static Dictionary<Look, int> m_blinkLook = new Dictionary<Look, int>()
        {
            { Look.Center, 5 },
            { Look.Left, 4},
            { Look.Right, 6 },
        };

        public CharacterSave Save { get { return m_save; } }

        public virtual void Init(CharacterSave save)
        {
            m_save = save;
            m_name.text = save.m_name.GetFullName();
            m_head.sprite = save.m_appearance.m_headSprites[1];
            m_body.sprite = save.m_appearance.m_bodySprites[1];
            Vector3 p = Vector3.zero;
            // The head sits above the body by headHeight times the body rect height, scaled by
            // 1.25. For example, headHeight 0.5 and a height of 200 place it 125 units above the
            // body's y. Only y is set, so x and z become zero.
            p.y = m_body.transform.localPosition.y + save.m_appearance.m_headHeight * m_body.rectTransform.rect.height * 1.25f;
            m_head.transform.localPosition = p;
        }

        private void Start()
        {
            StartCoroutine(BlinkRoutine());
            StartCoroutine(TurnHead());
        }

        private void Update()
        {
            // The blink flag picks the table and the gaze picks the entry, so a blink while
            // looking Right shows index 6.
            int i = (!m_blink) ?  m_normalLook[m_look] : m_blinkLook[m_look];
            m_head.sprite = m_save.m_appearance.m_headSprites[i];
        }

        IEnumerator BlinkRoutine()
        {
            while (gameObject.activeInHierarchy)
            {
                m_blink = false;
                // The float overload of Range includes both ends, so the eyes stay open for 3 to 4
                // seconds between blinks.
                float randomBlinkTime = UnityEngine.Random.Range(MIN_BLINK_INTERVAL, MAX_BLINK_INTERVAL);
                // Realtime waits ignore Time.timeScale, so blinking and turning continue while
                // game time is scaled or paused.
                yield return new WaitForSecondsRealtime(randomBlinkTime);
                m_blink = true;
                yield return new WaitForSecondsRealtime(BLINK_DURATION);
            }
        }

        private IEnumerator TurnHead()
        {
            while (gameObject.activeInHierarchy)
            {
                // The integer overload excludes its upper bound, so 0 to 2 covers exactly the
                // three Look values. The same look can be drawn again, which leaves the head still
                // for another interval.
                m_look = (Look)UnityEngine.Random.Range(0, 3);
                float randomLookDuration = UnityEngine.Random.Range(MIN_LOOK_INTERVAL, MAX_LOOK_INTERVAL);
                yield return new WaitForSecondsRealtime(randomLookDuration);
            }
        }
    }
}
