/*
 * Every frame, shows the game's play time as a string from TimeManager in the assigned text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class PipeTimeToText : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text m_text;

        private void Update()
        {
            m_text.text = TimeManager.ConvertTimeToString(Game.GetPlayTime());
        }
    }
}
