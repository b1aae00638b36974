using System.Collections;
using TMPro;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Reveals the text one character per frame when the object starts.
    /// </summary>
    public class TextReveal : MonoBehaviour
    {
        TMP_Text m_TextComponent;

        void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();
        }

        void Start()
        {
            StartCoroutine(RevealCharacters(m_TextComponent));
        }

        IEnumerator RevealCharacters(TMP_Text textComponent)
        {
            // Forces the mesh to build now so character count is valid before the first frame
            // renders.
            textComponent.ForceMeshUpdate();

            TMP_TextInfo textInfo = textComponent.textInfo;

            int totalVisibleCharacters = textInfo.characterCount; // Get # of Visible Character in text object
            int visibleCount = 0;

            // The loop runs count + 1 times, from zero characters up to all of them, then stops
            // with every character shown.
            while (visibleCount <= totalVisibleCharacters)
            {
                // Assign maxVisibleCharacters the incremental value of visible characters.
                textComponent.maxVisibleCharacters = visibleCount;

                // Increment the visible character count.
                visibleCount++;

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
