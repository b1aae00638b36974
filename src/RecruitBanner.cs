/*
 * Announces a recruited character. Show puts the character's full name into the text, followed by
 * a smaller line saying they joined, and then starts a coroutine. The coroutine waits 0.95 s,
 * reveals the banner, waits 1.5 s and hides it, using real time.
 */
using UnityEngine;
using System.Collections;
using TMPro;

namespace Boomtown
{
    public class RecruitBanner : MonoBehaviour
    {
        [SerializeField]
        ScreenReveal m_reveal;
        [SerializeField]
        TMP_Text m_text;

        const string FORMAT = "{0}\n<size=-48> has joined your ranks!</size>";

        void OnEnable()
        {
            // Each enable resets the CanvasGroup alpha to zero.
            GetComponent<CanvasGroup>().alpha = 0.0f;
        }

        public void Show(CharacterSave save)
        {
            m_text.text = string.Format(FORMAT, save.m_name.GetFullName());
            StartCoroutine(Routine());
        }

        IEnumerator Routine()
        {
            // The realtime waits ignore Time.timeScale, so the sequence still runs while the game
            // is paused.
            yield return new WaitForSecondsRealtime(0.95f);
            m_reveal.Reveal();
            yield return new WaitForSecondsRealtime(1.5f);
            m_reveal.Hide();
        }
    }
}
